/*
 * DAOs for special document blanks, blocks and receipt waybills, all built on BaseDAO over a
 * shared unit of work. Only SpecialDocumentDAO adds behaviour of its own: it appends a dated state
 * to a blank's history, and that state becomes CurrentState when its date is the latest.
 */
using System;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.SpecialDocument
{
    /// <summary>
    /// DAO бланка спецпродукции
    /// </summary>
    public class SpecialDocumentDAO : BaseDAO<Platform.Core.Data.SpecialDocument>
    {
        public SpecialDocumentDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Добавление состояния бланку
        /// </summary>
        public void AddSpecialDocumentState(Platform.Core.Data.SpecialDocument specialDocument, long stateType_Id, DateTime date, Inspector inspector, SpecialDocumentStateType stateType)
        {
            // The state is only added to the collection and is saved when the unit of work
            // commits. The id and the type object are both set, so they should name the same state
            // type; the note is left null.
            specialDocument.SpecialDocumentState.Add(new SpecialDocumentState(date, stateType_Id, null, stateType, inspector));
        }
    }

    /// <summary>
    /// DAO блока инспекции
    /// </summary>
    public class InspectorateSpecialDocumentBlockDAO : BaseDAO<InspectorateSpecialDocumentBlock>
    {
        public InspectorateSpecialDocumentBlockDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }
    }

    /// <summary>
    /// DAO приходной накладной инспекции
    /// </summary>
    public class InspectorateReceiptInvoiceWayBillDAO : BaseDAO<InspectorateReceiptInvoiceWaybill>
    {
        public InspectorateReceiptInvoiceWayBillDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }
    }

    /// <summary>
    /// DAO приходной накладной области
    /// </summary>
    public class RegionReceiptInvoiceWaybillDAO : BaseDAO<RegionReceiptInvoiceWaybill>
    {
        public RegionReceiptInvoiceWaybillDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }
    }
}
