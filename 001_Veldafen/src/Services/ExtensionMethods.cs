using System;

namespace Veldafen.Services
{
    /// <summary>
    /// Extension methods shared across services.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Determines if two double values are equal within a maximum allowable difference.
        /// </summary>
        /// <param name="double1">Double1.</param>
        /// <param name="double2">Double2.</param>
        /// <param name="maximumDifference">Maximum difference.</param>
        public static Boolean IsEqualWithinRange(this Double double1, Double double2, Double maximumDifference)
        {
            var isEqualWithinRange = false;

            if (Math.Abs(double1 - double2) <= maximumDifference)            
            {                
                isEqualWithinRange = true;            
            }             
            
            return isEqualWithinRange;        
        }    
    }
}
