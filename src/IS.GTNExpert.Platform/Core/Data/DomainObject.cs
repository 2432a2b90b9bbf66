namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>
    /// Базовый объект предметной области
    /// </summary>
    public abstract class DomainObject
    {
        public long Id { get; set; }

        /// <summary>
        /// Номер: старшие разряды - область, инспекция, рабочее место, младшие - порядковый номер
        /// </summary>
        public static long GetNumber(byte region, byte inspectorate, byte workplace, long number)
        {
            return ((region * 1000L + inspectorate) * 1000L + workplace) * 10000000L + number;
        }
    }
}
