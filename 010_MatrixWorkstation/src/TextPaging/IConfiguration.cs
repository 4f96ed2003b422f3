/*
 * Text paging settings: an enable flag, the dialing delay, the retry count and delay, a timeout,
 * page limits per call and per event, and the pagers. It also looks up monitoring profiles by id
 * and output formats by name.
 */
using System.Collections.Generic;
using Matrix.Common.Db;

namespace Matrix.Workstation.TextPaging
{
    
    internal interface IConfiguration
    {
        int DialingDelay { get; }

        bool IsEnabled { get; }

        int MaxPerCall { get; }

        int RetryCount { get; }

        int RetryDelay { get; }

        int TimeOut { get; }

        int MaximumPagesPerEvent { get; }

        IEnumerable<TapPager> Pagers { get; }

        MonitoringProfile GetMonitoringProfile(int id);

        IOutputFormat GetOutputFormat(string name);
    }
}
