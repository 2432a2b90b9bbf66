using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.NSI
{
    /// <summary>
    /// DAO лица
    /// </summary>
    public class PersonDAO : BaseDAO<Person>
    {
        public PersonDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }
    }

    /// <summary>
    /// DAO физического лица
    /// </summary>
    public class PhysicalPersonDAO : BaseDAO<PhysicalPerson>
    {
        public PhysicalPersonDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Новое физическое лицо в единице работы
        /// </summary>
        public PhysicalPerson Create()
        {
            return DbSet.Add(new PhysicalPerson());
        }
    }

    /// <summary>
    /// DAO юридического лица
    /// </summary>
    public class JuridicalPersonDAO : BaseDAO<JuridicalPerson>
    {
        public JuridicalPersonDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Новое юридическое лицо в единице работы
        /// </summary>
        public JuridicalPerson Create()
        {
            return DbSet.Add(new JuridicalPerson());
        }
    }

    /// <summary>
    /// DAO подтипа спецпродукции
    /// </summary>
    public class SubtypeDAO : BaseDAO<Subtype>
    {
        public SubtypeDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }
    }
}
