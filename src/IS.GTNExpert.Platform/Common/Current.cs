using System;

namespace IS.GTNExpert.Platform.Common
{
    /// <summary>
    /// Текущее рабочее место (задаётся программой при запуске)
    /// </summary>
    public static class Current
    {
        /// <summary>
        /// Код области
        /// </summary>
        public static byte RegionCode { get; set; }
        /// <summary>
        /// Код области в справочнике базы данных
        /// </summary>
        public static int DbRegionCode { get; set; }
        /// <summary>
        /// Код инспекции
        /// </summary>
        public static byte InspectorateCode { get; set; }
        /// <summary>
        /// Код рабочего места
        /// </summary>
        public static byte WorkplaceCode { get; set; }
        /// <summary>
        /// Id инспекции
        /// </summary>
        public static long Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// Работа с датами
    /// </summary>
    public static class DateHelper
    {
        /// <summary>
        /// Самая ранняя дата, известная системе
        /// </summary>
        public static readonly DateTime GtnBeginDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Последний момент дня
        /// </summary>
        public static DateTime EndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }
    }
}
