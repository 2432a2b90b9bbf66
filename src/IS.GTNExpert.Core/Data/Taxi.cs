using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Операция "Выдача разрешения на деятельность по перевозке пассажиров"
    /// </summary>
    public class Taxi : IS.GTNExpert.Platform.Core.Data.Operation
    {
        /// <summary>
        /// Государственный регистрационный знак
        /// </summary>
        public string GRZ { get; set; }
        /// <summary>
        /// Разрешение действительно до
        /// </summary>
        public DateTime? EndDateCertificate { get; set; }
        /// <summary>
        /// Дата аннулирования
        /// </summary>
        public DateTime? CancellationDate { get; set; }
    }

    /// <summary>
    /// Запись реестра такси (представление vwTaxi)
    /// </summary>
    public class TaxiView
    {
        public long Id { get; set; }
        public long? PersonNumber { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DateIncludeInRegister { get; set; }
        public DateTime? EndDateCertificate { get; set; }
        public DateTime? CancellationDate { get; set; }
        public string ResolutionSerie { get; set; }
        public int? ResolutionNumber { get; set; }
        public string GRZ { get; set; }
    }
}
