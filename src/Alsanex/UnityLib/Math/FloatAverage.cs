/*
 * Averages the last N floats held in a fixed ring buffer. The newest sample has weight 1, and each
 * older sample's weight is the previous weight times the weight multiplier. Add overwrites the
 * oldest slot, and Value recomputes the average on every read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanex.UnityLib.Math
{
    public class FloatAverage
    {
        public const int DEFAULT_SAMPLE_COUNT = 10;
        public const float DEFAULT_WEIGHT_MULTIPLIER = .5f; 
		
        private List<float> _Buffer;
        private int _BufferIndex;
        private int _SampleCount;
        private float _WeightMultiplier;

        public float Value
        {
            get
            {
                return CalculateAverage();
            }
        }
		
        public FloatAverage() : this(DEFAULT_SAMPLE_COUNT, DEFAULT_WEIGHT_MULTIPLIER)
        {}
		
        public FloatAverage(int aMaxSamples, float aWeightMultiplier)
        {
            // aMaxSamples must be at least 1, because Add wraps the write index modulo the buffer
            // size.
            _Buffer = new List<float>(new float[aMaxSamples]);
            _WeightMultiplier = aWeightMultiplier;
        }
		
        public void Add(float aSample)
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
            // Resets only the count. Old values remain in the buffer but are no longer read.
            _SampleCount = 0;
        }
		
        private float CalculateAverage()
        {
            if(_SampleCount == 0)
            {
                return 0f;
            }
			
            float lSum = 0f;
            float lNormalize = 0f;
            float lWeight = 1f;
			
            // Walks backwards from the newest sample, and adding the buffer size keeps the index
            // non-negative. For example, samples 2 then 4 with multiplier 0.5 give (4 + 0.5·2) /
            // 1.5 ≈ 3.33.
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
