/*
 * Builds cubic curves p(t) = A t³ + B t² + C t + D that ease a value starting at position p0 with
 * velocity v0 (D = p0, C = v0), with t running from 0 to an end time. Each factory picks A and B
 * for a different end condition, and Evaluate samples the resulting curve.
 */
using UnityEngine;

namespace Alsanex.UnityLib.Math
{
    public struct CubicFunction
    {                
        /// <summary>
        /// Keeps the initial acceleration a0 (2B = a0) and comes to rest at end time -2 v0 / a0.
        /// For example, v0 = 4 and a0 = -2 give time 4, A = 1/12 and B = -1. A zero v0 or a0 gives
        /// the constant p0 with time 0.
        /// </summary>
        public static CubicFunction AnimateToStandStill(float p0, float v0, float a0, out float aEndTime)
        {
            //T_e = -2 V_0 / a_0
            //A = a_0^2 / (12 V_0)
            //B = a_0 / 2
            //C = V_0
            //D = p_0
            
            var cubic = new CubicFunction();

            if (v0 != 0 && a0 != 0)
            {
                cubic.A = a0 * a0 / (12 * v0);
                cubic.B = a0 / 2;
                cubic.C = v0;
                aEndTime = -2 * v0 / a0;
            }
            else
            {
                aEndTime = 0;
            }
            
            cubic.D = p0;

            return cubic;
        }
        
        /// <summary>
        /// Reaches pEndTime with zero velocity at the given time aEndTime. For example, p0 = 0,
        /// pEnd = 1, v0 = 0 and time 1 give A = -2 and B = 3. A zero time leaves the constant p0.
        /// </summary>
        public static CubicFunction AnimateFromTo(float p0, float pEndTime, float v0, float aEndTime)
        {            
            //A = (v_0 T_e + 2 p_0 - 2 p_Te) / T_e^3
            //B = -(2 v_0 T_e + 3 p_0 - 3 p_Te) / T_e^2
            //C = v_0
            //D = p_0
            
            var cubic = new CubicFunction();

            if (aEndTime != 0)
            {                
                cubic.A = (aEndTime * v0 + 2 * p0 - 2 * pEndTime) / (aEndTime * aEndTime * aEndTime);
                cubic.B = -(2 * aEndTime * v0 + 3 * p0 - 3 * pEndTime) / (aEndTime * aEndTime);
                cubic.C = v0;                
            }
            
            cubic.D = p0;     
            
            return cubic;
        }


        /// <summary>
        /// Chooses the time so the curve arrives at pEndTime with zero velocity and zero
        /// acceleration. For example, p0 = 0, pEnd = 3 and v0 = 3 give time 3, A = 1/9 and B = -1.
        /// A velocity pointing away from the target, a zero velocity or equal positions give the
        /// constant pEndTime with time 0.
        /// </summary>
        public static CubicFunction AnimateFromTo(float p0, float pEndTime, float v0, out float aEndTime)
        {
            //T_e = -3 (p_0 - p_e) / v_0
            //A = v_0^3 / (27 (p_0^2 - 2 p_0 p_e + p_e^2))
            //B = v_0^2 / (3 (p_0 - p_e))
            //C = v_0
            //D = p_0
            
            var cubic = new CubicFunction();

            if (v0 != 0 && pEndTime != p0)
            {
                aEndTime = -3 * (p0 - pEndTime) / v0;

                if (aEndTime < 0)
                {
                    aEndTime = 0;
                    cubic.D = pEndTime;
                    return cubic;
                }
                
                cubic.A = v0*v0*v0 / (27 * (p0*p0 - 2*pEndTime*p0 + pEndTime*pEndTime));
                cubic.B = v0 * v0 / (3 * (p0 - pEndTime));
                cubic.C = v0;
                cubic.D = p0;      
            }
            else
            {
                aEndTime = 0;
                cubic.D = pEndTime;
            }
            
            return cubic;
        }

        public CubicFunction(float a = 0, float b = 0, float c = 0, float d = 0)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
        
        public float A;
        public float B;
        public float C;
        public float D;

        public float Evaluate(float t)
        {
            return A * t * t * t + B * t * t + C * t + D;
        }
        
    }

}
