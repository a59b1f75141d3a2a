/*
 * Represents a zero-based cell position as a row and column pair, compared by both values.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class GridPosition : ValueObject<GridPosition>
{
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GridPosition(int row, int column)
    {
        // Zero is allowed for either value and only negatives throw, so (0, 0) is valid and (-1,
        // 0) is not.
        if (row < 0)
        {
            throw new ArgumentOutOfRangeException("row cannot be less than zero");
        }

        if (column < 0)
        {
            throw new ArgumentOutOfRangeException("column cannot be less than zero");
        }

        Row = row;
        Column = column;
    }

    /// <summary>
    /// Leaves Row and Column at 0, the lowest value the public constructor accepts.
    /// </summary>
    private GridPosition()
    {
    }

    [ProtoMember(1)]
    public int Row { get; private set; }

    [ProtoMember(2)]
    public int Column { get; private set; }

    public override GridPosition CopyOf()
    {
        return new GridPosition(Row, Column);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Row;
        yield return Column;
    }
}
