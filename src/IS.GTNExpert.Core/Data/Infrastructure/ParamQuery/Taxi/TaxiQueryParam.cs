using System;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Taxi
{
    /// <summary>
    /// Параметр запроса к реестру такси
    /// </summary>
    public class TaxiQueryParam : BaseQueryParam
    {
        /// <summary>
        /// Запрос всего представления за период
        /// </summary>
        public bool? IsFromView { get; set; }
        /// <summary>
        /// Архивные записи
        /// </summary>
        public bool? IsArchive { get; set; }
        /// <summary>
        /// Номер лица
        /// </summary>
        public long PersonNumber { get; set; }
        /// <summary>
        /// Дата, на которую проверяется действие разрешения
        /// </summary>
        public DateTime DateCertificate { get; set; }
    }
}
