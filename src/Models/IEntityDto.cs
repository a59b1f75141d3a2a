/*
 * DTO contract that adds a read-only identifier to IDto.
 */
using System;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Models;

public interface IEntityDto : IDto
{
	public Guid Id { get; }
}
