using System;

namespace IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Параметр запроса к реестру: период
    /// </summary>
    public class BaseQueryParam
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
