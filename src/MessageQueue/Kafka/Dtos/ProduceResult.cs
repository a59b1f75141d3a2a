/*
 * Collects per-envelope delivery results for a batch of known size; `Successful` is true only once
 * all expected envelopes are recorded and each one succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka.Dtos
{
    internal class ProduceResult : IProduceResult
    {
        private readonly IDictionary<Guid, IDeliveryResult> _results;
        private readonly int _expectedVolume;

        public ProduceResult(int expectedVolume)
        {
            // The sorted dictionary makes enumeration and `GetFailed` follow Guid order rather
            // than insertion order.
            _results = new SortedDictionary<Guid, IDeliveryResult>();
            _expectedVolume = expectedVolume;
        }

        public bool Successful
        {
            // For example, with an expected volume of 3 and only two successes recorded, this is
            // still false.
            get { return _expectedVolume == _results.Count && _results.All(i => i.Value.Success); }
        }

        public IDeliveryResult? this[Guid envelopeId]
        {
            get
            {
                // An unknown envelope id yields null instead of throwing.
                if (_results.TryGetValue(envelopeId, out IDeliveryResult? result))
                {
                    return result;
                }

                return null;
            }
        }

        public void Dispose()
        {
            _results.Clear();
        }

        public IDeliveryResult? GetFailed()
        {
            return _results
                .Select(i => i.Value)
                .FirstOrDefault(i => !i.Success);
        }

        public IEnumerator<KeyValuePair<Guid, IDeliveryResult>> GetEnumerator()
        {
            foreach (KeyValuePair<Guid, IDeliveryResult> item in _results)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void AddResult(Guid envelopeId, IDeliveryResult deliveryResult)
        {
            // Rejects a result beyond the expected count, or a second result for the same id, so
            // the count check in `Successful` stays meaningful.
            if (_results.Count >= _expectedVolume)
            {
                throw new InvalidOperationException("More envelopes than expected.");
            }

            if (_results.ContainsKey(envelopeId))
            {
                throw new InvalidOperationException("Envelope id already exists in result.");
            }

            _results.Add(envelopeId, deliveryResult);
        }
    }
}
