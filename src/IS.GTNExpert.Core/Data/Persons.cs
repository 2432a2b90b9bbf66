using System;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.Platform.Core.Data;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>
    /// Физическое лицо
    /// </summary>
    public class PhysicalPerson : Person
    {
        public string Surname { get; set; }
        public string Firstname { get; set; }
        public string Middlename { get; set; }
        public DateTime BirthDate { get; set; }
        public string Birthplace { get; set; }
        public bool Sex { get; set; }
        public virtual ActivityType ActivityType { get; set; }
        public virtual PhysicalPersonType PhysicalPersonType { get; set; }
        public virtual Country Citizenship { get; set; }

        /// <summary>
        /// Фамилия, имя, отчество
        /// </summary>
        public override string Fullname
        {
            get { return (Surname + " " + Firstname + " " + Middlename).Trim(); }
        }

        /// <summary>
        /// Полное имя с приставкой "ИП " для индивидуального предпринимателя
        /// </summary>
        public string FullnameWithActiveType
        {
            get { return PhysicalPersonType != null && PhysicalPersonType.Id == PhysicalPersonTypeConsts.IP ? "ИП " + Fullname : Fullname; }
        }
    }

    /// <summary>
    /// Юридическое лицо
    /// </summary>
    public class JuridicalPerson : Person
    {
        public string Ogrn { get; set; }
        public string Kpp { get; set; }
        public virtual ActivityType ActivityType { get; set; }
        public virtual JuridicalPersonType JuridicalPersonType { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public override string Fullname
        {
            get { return Name; }
        }
    }

    /// <summary>
    /// Вид деятельности
    /// </summary>
    public class ActivityType : DomainObject
    {
    }

    /// <summary>
    /// Тип физического лица
    /// </summary>
    public class PhysicalPersonType : DomainObject
    {
    }

    /// <summary>
    /// Тип юридического лица
    /// </summary>
    public class JuridicalPersonType : DomainObject
    {
    }

    /// <summary>
    /// Страна
    /// </summary>
    public class Country : DomainObject
    {
        public int CountryCode { get; set; }
    }
}
