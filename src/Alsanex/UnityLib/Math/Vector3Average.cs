/*
 * Keeps a rolling, exponentially weighted mean of 3D vectors over the latest N samples. A fixed
 * ring buffer is overwritten oldest-first by Add, and Value recomputes the result each time it is
 * read, giving the newest sample weight 1 and each older one a further factor of the multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanex.UnityLib.Math
{
    public class Vector3Average
    {
        public const int DEFAULT_SAMPLE_COUNT = 10;
        public const float DEFAULT_WEIGHT_MULTIPLIER = .5f; 

        private List<Vector3> _Buffer;
        private int _BufferIndex;
        private int _SampleCount;
        private float _WeightMultiplier;

        public Vector3 Value
        {
            get
            {
                return CalculateAverage();
            }
        }

        public Vector3Average() : this(DEFAULT_SAMPLE_COUNT, DEFAULT_WEIGHT_MULTIPLIER)
        {}

        public Vector3Average(int aMaxSamples, float aWeightMultiplier)
        {
            // Filling the list with aMaxSamples zero vectors fixes its Count, and Add's modulo
            // then needs that count to be at least 1.
            _Buffer = new List<Vector3>(new Vector3[aMaxSamples]);
            _WeightMultiplier = aWeightMultiplier;
        }

        public void Add(Vector3 aSample)
        {
            _Buffer[_BufferIndex] = aSample;
            _BufferIndex = (_BufferIndex + 1) % _Buffer.Count;

            if(_SampleCount < _Buffer.Count)
            {
                ++_SampleCount;
            }
        }

        public void Clear()
        {
            // Only the count drops to zero, and the write position is kept. Old vectors are
            // ignored until overwritten.
            _SampleCount = 0;
        }

        private Vector3 CalculateAverage()
        {
            if(_SampleCount == 0)
            {
                return Vector3.zero;
            }
			
            Vector3 lSum = Vector3.zero;
            float lNormalize = 0f;
            float lWeight = 1f;
			
            // Counts back from the most recent slot through _SampleCount entries, wrapping via the
            // added buffer size. With multiplier 1 this is the plain arithmetic mean of the stored
            // samples.
            for(int i = 0, iSample = _BufferIndex - 1 + _Buffer.Count; i < _SampleCount; ++i, --iSample)
            {
                lSum += lWeight * _Buffer[iSample % _Buffer.Count];
                lNormalize += lWeight;
                lWeight *= _WeightMultiplier;
            }
			
            return lSum / lNormalize;
        }
    }

}
