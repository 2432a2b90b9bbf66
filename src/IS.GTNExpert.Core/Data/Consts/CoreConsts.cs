namespace IS.GTNExpert.Core.Data.Consts
{
    /// <summary>
    /// Виды деятельности
    /// </summary>
    public static class ActivityTypeConsts
    {
        public const long OtherOrganization = 1;
    }

    /// <summary>
    /// Типы физических лиц
    /// </summary>
    public static class PhysicalPersonTypeConsts
    {
        /// <summary>
        /// Индивидуальный предприниматель
        /// </summary>
        public const long IP = 1;
        /// <summary>
        /// Частное лицо
        /// </summary>
        public const long PrivatePerson = 2;
    }

    /// <summary>
    /// Типы юридических лиц
    /// </summary>
    public static class JuridicalPersonTypeConsts
    {
        public const long JuridicalPerson = 1;
    }
}
