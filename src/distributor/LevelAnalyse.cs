namespace beltelio.distributor
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using BravolorGC.DataAccessFact;

    /// <summary>
    /// A member's way up the ranks (veltenix_js_yshg.dis_rank) from his rank and PV of a year-month
    /// (veltenix_js_yshg.dis_network); a member without a row there has rank 0 and no PV.
    /// </summary>
    public class LevelAnalyse
    {
        private decimal disPV;
        private DataTable ranks;

        /// <summary>
        /// How many ranks ahead to look.
        /// </summary>
        public int adviceRank;

        public LevelAnalyse(string distributorId, string yearMonth)
        {
            DataTable dt = oraDataAccess.getTable("select rank,pv from veltenix_js_yshg.dis_network where distributor_id=:p0 and yearmonth=:p1", distributorId, yearMonth);
            if (dt.Rows.Count > 0)
            {
                disRank = Convert.ToInt32(dt.Rows[0]["rank"]);
                disPV = Convert.ToDecimal(dt.Rows[0]["pv"]);
            }
            ranks = oraDataAccess.getTable("select rank,description,pv from veltenix_js_yshg.dis_rank order by rank");
        }

        /// <summary>
        /// The member's rank.
        /// </summary>
        public int disRank { get; private set; }

        /// <summary>
        /// The rank adviceRank ranks ahead, no higher than the top rank.
        /// </summary>
        public int targetRank
        {
            get
            {
                int top = ranks.Rows.Count == 0 ? disRank : Convert.ToInt32(ranks.Rows[ranks.Rows.Count - 1]["rank"]);
                return Math.Min(disRank + adviceRank, top);
            }
        }

        /// <summary>
        /// One row for each rank above the member's up to targetRank: the rank, its description, the PV
        /// it needs, the member's PV and the PV he still lacks; one message for each.
        /// </summary>
        public DataTable calc(out List<returnMessage> message)
        {
            DataTable dt = new DataTable("advice");
            dt.Columns.Add("RANK", typeof(int));
            dt.Columns.Add("DESCRIPTION", typeof(string));
            dt.Columns.Add("NEED_PV", typeof(decimal));
            dt.Columns.Add("DIS_PV", typeof(decimal));
            dt.Columns.Add("LACK_PV", typeof(decimal));
            message = new List<returnMessage>();
            int target = targetRank;
            foreach (DataRow r in ranks.Rows)
            {
                int rank = Convert.ToInt32(r["rank"]);
                if (rank <= disRank || rank > target) continue;
                decimal need = Convert.ToDecimal(r["pv"]);
                decimal lack = Math.Max(need - disPV, 0);
                dt.Rows.Add(rank, r["description"], need, disPV, lack);
                message.Add(new returnMessage { rank = rank, message = r["description"] + ": " + lack + " PV to go" });
            }
            return dt;
        }
    }

    /// <summary>
    /// One step of LevelAnalyse.calc: the rank and what the member still needs for it.
    /// </summary>
    public class returnMessage
    {
        public int rank;
        public string message;
    }

    /// <summary>
    /// A member's upgrade state: his rank and the rank advised.
    /// </summary>
    public class disMsg
    {
        public string DISTRIBUTOR_ID;
        public int currentRank;
        public int adviceRank;
    }
}
