namespace IS.GTNExpert.Platform.Core.Data.Consts
{
    /// <summary>
    /// Типы спецпродукции
    /// </summary>
    public static class PlatformSpecialDocumentTypeConsts
    {
        /// <summary>
        /// Талон техосмотра
        /// </summary>
        public const long Checkup = 1;
        /// <summary>
        /// Разрешение на перевозку пассажиров такси
        /// </summary>
        public const long TaxiResolution = 2;
    }

    /// <summary>
    /// Наименования реестров в журнале отчётов
    /// </summary>
    public static class LogReportConsts
    {
        public const string RegisterTaxi = "Реестр разрешений такси";
    }
}
