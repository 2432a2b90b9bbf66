namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>
    /// DAO реестра
    /// </summary>
    public abstract class AbstractRegisterDAO<T> where T : class
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractRegisterDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Наименование реестра
        /// </summary>
        protected abstract string registerName { get; }
        /// <summary>
        /// Представление реестра
        /// </summary>
        protected abstract string viewName { get; }
        /// <summary>
        /// Поле сортировки
        /// </summary>
        protected abstract string orderBy { get; }

        /// <summary>
        /// Удаление записи реестра
        /// </summary>
        public abstract void DeleteAndCommit(long id);
    }
}
