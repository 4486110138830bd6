using System;

namespace Utilities
{
    /// <summary>
    /// Helpers of the DIMP bonus system.
    /// </summary>
    public static class DIMPUtility
    {
        /// <summary>
        /// The current year-month, as yyyymm.
        /// </summary>
        public static string CurYMonth()
        {
            return DateTime.Now.ToString("yyyyMM");
        }
    }
}
