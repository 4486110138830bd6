/*
 * Wraps a queryData bound to one user, language and year-month, and builds Oracle bind
 * placeholders. Services create one per call and reach the data layer through Inf.
 */
using System;
using DIMP.DAL;
using Utilities;

namespace beltelio
{
    internal class BaseFunction
    {
        private queryData dal;

        internal BaseFunction(string YearMonth, DotNet.Utilities.BaseUserInfo userInfo)
        {
            dal = new queryData();
            if (YearMonth.Trim() == string.Empty)
                YearMonth = dal.SystemYearMonth()[0];
            dal.PageUser = userInfo;
            dal.Yearmonth = YearMonth;
            dal.LanguageID = userInfo.CurrentLanguage;
        }

        /// <summary>
        /// Example: index 2 with a non-blank date gives to_date(:p2,'yyyy-mm-dd hh24:mi:ss'), while
        /// a blank date gives plain :p2.
        /// </summary>
        internal static string strDate(string date, int index)
        {
            if (date.ToLower().Trim() == "")
            {
                return ":p" + index;
            }
            else
            {
                return "to_date(:p" + index + ",'yyyy-mm-dd hh24:mi:ss')";
            }
        }

        internal queryData Inf
        {
            get { return dal; }
        }
    }
}
