namespace dmp.dal
{
    using System;

    /// <summary>
    /// The system's settings of the running request.
    /// </summary>
    public static class SysInitinst
    {
        /// <summary>
        /// The acting user, set before each change; one per request thread, as each web request runs
        /// on its own thread.
        /// </summary>
        [ThreadStatic]
        public static string UserID;
    }
}
