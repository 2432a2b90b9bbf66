using System;
using System.Collections.Generic;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Taxi;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Taxi
{
    /// <summary>
    /// Register view over vwTaxi ordered by StartDate.
    /// </summary>
    public class TaxiViewDAO : AbstractRegisterDAO<TaxiView>
    {
        public TaxiViewDAO(UnitOfWorkBase context)
            : base(context)
        { }

        /// <summary>
        /// <see cref="AbstractRegisterDAO{T}.registerName" />
        /// </summary>
        protected override string registerName
        {
            get { return LogReportConsts.RegisterTaxi; }
        }
        /// <summary>
        /// <see cref="AbstractRegisterDAO{T}.viewName" />
        /// </summary>
        protected override string viewName
        {
            get { return "vwTaxi"; }
        }
        /// <summary>
        /// <see cref="AbstractRegisterDAO{T}.orderBy" />
        /// </summary>
        protected override string orderBy
        {
            get { return "StartDate"; }
        }

        /// <summary>
        /// <see cref="AbstractRegisterDAO{T}.DeleteAndCommit" />
        /// </summary>
        /// <param name="id">Идентификатор удаляемой записи</param>
        public override void DeleteAndCommit(long id)
        {
            // Deletion is done through TaxiDAO on the same unit of work, using the id of the view
            // record.
            TaxiDAO taxiDAO = new TaxiDAO(_unitOfWork);
            taxiDAO.DeleteAndCommit(id);
        }

        /// <summary>
        /// Получение записей реестра по номеру лица
        /// </summary>
        /// <param name="personNumber">Номер лица</param>
        /// <param name="IsArchive">Архивные записи</param>
        /// <param name="nowDateTime">Текущая дата-время</param>
        /// <returns>Список записей реестра</returns>
        public List<TaxiView> GetByPersonNumber(long personNumber, bool IsArchive, DateTime nowDateTime)
        {
            // Comparisons use the end of the given day, so the time part of nowDateTime does not
            // change which list a record falls into.
            nowDateTime = DateHelper.EndOfDay(nowDateTime);
            if (!IsArchive)
            {
                //Видимые: действительно до еще не наступило либо бессрочно и не аннулировано
                return _unitOfWork.ExecuteQuery<TaxiView>(@"SELECT * FROM " + viewName + " WHERE PersonNumber = {0} AND (EndDateCertificate >= {1} OR EndDateCertificate IS NULL) AND (CancellationDate >= {1} OR CancellationDate IS NULL) ORDER BY " + orderBy, personNumber, nowDateTime).ToList();
            }
            //Архивные: либо действительно до в прошлом либо аннулировано
            return _unitOfWork.ExecuteQuery<TaxiView>(@"SELECT * FROM " + viewName + " WHERE PersonNumber = {0} AND ( EndDateCertificate < {1} OR CancellationDate < {1}) ORDER BY " + orderBy, personNumber, nowDateTime).ToList();
        }

        /// <summary>
        /// Поиск записи реестра по номеру бланка и ГРЗ
        /// </summary>
        /// <param name="serie">Серия бланка</param>
        /// <param name="number">Номер бланка</param>
        /// <param name="grz">Государственный регистрационный знак</param>
        public TaxiView GetBySpecDocAndGRZ(string serie, int number, string grz)
        {
            // Returns null when nothing matches. With no ORDER BY, which of several matches comes
            // back is not fixed.
            return _unitOfWork.ExecuteQuery<TaxiView>(@"SELECT * FROM " + viewName + " WHERE ResolutionSerie={0} AND ResolutionNumber={1} AND GRZ = {2}", serie, number, grz).FirstOrDefault();
        }
    }
}
