using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Platform.DAL.Common.DAL.Abstract
{
    /// <summary>
    /// DAO, читающий записи по параметру запроса
    /// </summary>
    public abstract class AbstractDAO<T> where T : class
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Записи по параметру запроса
        /// </summary>
        public List<T> GetByParam(BaseQueryParam param)
        {
            return _unitOfWork.ExecuteQuery<T>(GetCheckedQueryString(param)).ToList();
        }

        /// <summary>
        /// Текст запроса по проверенному параметру
        /// </summary>
        protected abstract string GetCheckedQueryString(BaseQueryParam param);
    }

    /// <summary>
    /// DAO реестра над представлением
    /// </summary>
    public abstract class AbstractViewRegisterDAO<T> : AbstractDAO<T> where T : class
    {
        protected AbstractViewRegisterDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Представление реестра
        /// </summary>
        protected abstract string viewName { get; }
        /// <summary>
        /// Поле даты, по которому отбирается период
        /// </summary>
        protected abstract string dateFilterName { get; }

        /// <summary>
        /// <see cref="AbstractDAO{T}.GetCheckedQueryString"/>: записи представления за период
        /// </summary>
        protected override string GetCheckedQueryString(BaseQueryParam param)
        {
            return _unitOfWork.BuildQueryString("SELECT * FROM " + viewName + " WHERE " + dateFilterName + " >= {0} AND " + dateFilterName + " <= {1}",
                param.BeginDate, DateHelper.EndOfDay(param.EndDate));
        }
    }
}
