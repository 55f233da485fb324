using System.Configuration;
using Common.Statistics;

namespace VideoDownloader.Model.Statistics
{
    /// <summary>
    /// The senders the program's statistics records go through; the address is the
    /// "StatisticsAddress" app setting.
    /// </summary>
    public class StatisticsSenders
    {
        private static readonly StatisticsSenders _instance = new StatisticsSenders();

        private StatisticsSenders()
        {
            Quality = new HttpStatisticsSender(ConfigurationManager.AppSettings["StatisticsAddress"]);
        }

        public static StatisticsSenders Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Receives the record of each confirmed quality choice.
        /// </summary>
        public IStatisticsSender Quality { get; private set; }
    }
}
