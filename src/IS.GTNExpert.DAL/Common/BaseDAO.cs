using System.Data.Entity;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Common
{
    /// <summary>
    /// DAO сущности
    /// </summary>
    public abstract class BaseDAO<T> where T : DomainObject
    {
        protected UnitOfWorkBase _unitOfWork;

        protected BaseDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Набор сущностей
        /// </summary>
        public DbSet<T> DbSet
        {
            get { return _unitOfWork.DbSet<T>(); }
        }

        /// <summary>
        /// Сущность по Id
        /// </summary>
        public virtual T GetById(long id)
        {
            return DbSet.Find(id);
        }

        /// <summary>
        /// Удаление по Id и сохранение
        /// </summary>
        public virtual void DeleteAndCommit(long id)
        {
            DbSet.Remove(DbSet.Find(id));
            _unitOfWork.Commit();
        }

        /// <summary>
        /// Удаление сущности (в том числе прочитанной другой единицей работы) и сохранение
        /// </summary>
        public void DeleteAndCommit(T entity)
        {
            DeleteAndCommit(entity.Id);
        }
    }
}
