/*
 * Smooths a stream of 2D vectors using a fixed ring buffer of the most recent N samples. Each
 * sample is weighted by the multiplier raised to its age, so the newest counts fully. Add replaces
 * the oldest entry, and Value rebuilds the weighted average on every read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanex.UnityLib.Math
{
    public class Vector2Average
    {
        public const int DEFAULT_SAMPLE_COUNT = 10;
        public const float DEFAULT_WEIGHT_MULTIPLIER = .5f; 

        private List<Vector2> _Buffer;
        private int _BufferIndex;
        private int _SampleCount;
        private float _WeightMultiplier;

        public Vector2 Value
        {
            get
            {
                return CalculateAverage();
            }
        }

        public Vector2Average() : this(DEFAULT_SAMPLE_COUNT, DEFAULT_WEIGHT_MULTIPLIER)
        {}

        public Vector2Average(int aMaxSamples, float aWeightMultiplier)
        {
            // The buffer is pre-filled with zero vectors, so its Count equals aMaxSamples, which
            // must be positive for the modulo in Add.
            _Buffer = new List<Vector2>(new Vector2[aMaxSamples]);
            _WeightMultiplier = aWeightMultiplier;
        }

        public void Add(Vector2 aSample)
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
            // Stored vectors stay in place, but a zero count makes Value return Vector2.zero until
            // new samples arrive.
            _SampleCount = 0;
        }

        private Vector2 CalculateAverage()
        {
            if(_SampleCount == 0)
            {
                return Vector2.zero;
            }
			
            var lSum = Vector2.zero;
            float lNormalize = 0f;
            float lWeight = 1f;
			
            // The index starts at the slot just before _BufferIndex and moves toward older
            // entries. For example, (0,2) then (2,0) with multiplier 0.5 give ((2,0) + 0.5·(0,2))
            // / 1.5 ≈ (1.33, 0.67).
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
