/*
 * Builds the SQL for register pages over the vwTaxi view. Paging and date filtering on
 * DateIncludeInRegister come from the base class. When the parameter has IsFromView set to false,
 * a per-person query is built here instead. That query selects either current or archived permits
 * relative to DateCertificate.
 */
using System;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Taxi;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.DAL.Common.DAL.Abstract;

namespace IS.GTNExpert.DAL.Taxi
{
    public class TaxiViewNewDAO : AbstractViewRegisterDAO<TaxiView>
    {
        public TaxiViewNewDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        
        /// <summary>
        /// <see cref="AbstractViewRegisterDAO{T}.viewName" />
        /// </summary>
        protected override string viewName
        {
            get { return "vwTaxi"; }
        }
        /// <summary>
        /// <see cref="AbstractViewRegisterDAO{T}.dateFilterName"/>
        /// </summary>
        protected override string dateFilterName
        {
            get { return "DateIncludeInRegister"; }
        }

        /// <summary>
        /// <see cref="AbstractDAO{T}.GetCheckedQueryString"/>
        /// </summary>
        protected override string GetCheckedQueryString(BaseQueryParam param)
        {
            // Any other parameter type is rejected with an exception.
            if (!(param is TaxiQueryParam))
                throw new Exception("param не является типом TaxiQueryParam.");
            var queryParams = (TaxiQueryParam) param;
            string queryString = "SELECT * FROM vwTaxi";
            if (queryParams.IsFromView.HasValue)
            {
                if (!queryParams.IsFromView.Value)
                {
                    // {0} and {1} are bound below to PersonNumber and DateCertificate by
                    // BuildQueryString.
                    queryString += " WHERE PersonNumber = {0}";
                    // The archive flag is mandatory in this branch.
                    if (!queryParams.IsArchive.HasValue)
                        throw new Exception("не заполнено поле Архив");

                    if (!queryParams.IsArchive.Value)
                    {
                        // Current permits are those where both the certificate end and the
                        // cancellation are missing or on/after the date.
                        queryString +=
                            " AND (EndDateCertificate >= {1} OR EndDateCertificate IS NULL) AND (CancellationDate >= {1} OR CancellationDate IS NULL)";
                    }
                    else
                    {
                        // This condition is the exact negation of the current-permit filter, so
                        // every row of a person falls into exactly one of the two lists.
                        queryString += " AND (EndDateCertificate < {1} OR CancellationDate < {1})";
                    }
                    return _unitOfWork.BuildQueryString(queryString, queryParams.PersonNumber,
                        queryParams.DateCertificate);
                }
            }
            // IsFromView null or true uses the base query.
            return base.GetCheckedQueryString(queryParams);
        }
    }
}
