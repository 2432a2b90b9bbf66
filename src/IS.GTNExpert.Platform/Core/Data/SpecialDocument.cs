/*
 * Model of special document stock. A region waybill holds blocks of one series, each block covers
 * a range of blank numbers, and parts of a block's range reach inspectorates through their own
 * waybills. Each blank keeps a history of dated states, and CurrentState returns the latest of
 * them. Subtype ties a block to a special document type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>
    /// Бланк спецпродукции
    /// </summary>
    public class SpecialDocument : DomainObject
    {
        public SpecialDocument()
        { }

        /// <summary>
        /// Both the block id and the block object are set, so the two should refer to the same
        /// block.
        /// </summary>
        public SpecialDocument(int number, string note, long block_Id, bool isActive, SpecialDocumentBlock block)
        {
            Number = number;
            Note = note;
            SpecialDocumentBlock_Id = block_Id;
            IsActive = isActive;
            SpecialDocumentBlock = block;
        }

        public int Number { get; set; }
        public string Note { get; set; }
        public bool IsActive { get; set; }
        public long SpecialDocumentBlock_Id { get; set; }
        public virtual SpecialDocumentBlock SpecialDocumentBlock { get; set; }
        /// <summary>
        /// Состояния бланка
        /// </summary>
        public virtual ICollection<SpecialDocumentState> SpecialDocumentState { get; set; } = new List<SpecialDocumentState>();

        /// <summary>
        /// Последнее состояние бланка
        /// </summary>
        public SpecialDocumentState CurrentState
        {
            // OrderBy is stable, so among states with the same Date the one added last wins, and a
            // blank with no states gives null. This runs in memory, so the states must already be
            // loaded.
            get { return SpecialDocumentState.OrderBy(x => x.Date).LastOrDefault(); }
        }
    }

    /// <summary>
    /// Состояние бланка (2 - получен, 4 - выдан)
    /// </summary>
    public class SpecialDocumentState : DomainObject
    {
        public SpecialDocumentState()
        { }

        /// <summary>
        /// SpecialDocument_Id is left unset; EF fills it when the state is saved through the
        /// blank's collection.
        /// </summary>
        public SpecialDocumentState(DateTime date, long stateType_Id, string note, SpecialDocumentStateType stateType, Inspector inspector)
        {
            Date = date;
            SpecialDocumentStateType_Id = stateType_Id;
            Note = note;
            SpecialDocumentStateType = stateType;
            Inspector = inspector;
        }

        public DateTime Date { get; set; }
        public string Note { get; set; }
        public long SpecialDocument_Id { get; set; }
        public long SpecialDocumentStateType_Id { get; set; }
        public virtual SpecialDocumentStateType SpecialDocumentStateType { get; set; }
        public long? Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
    }

    /// <summary>
    /// Блок бланков одной серии
    /// </summary>
    public class SpecialDocumentBlock : DomainObject
    {
        public string Serie { get; set; }
        public long Subtype_Id { get; set; }
        public virtual Subtype Subtype { get; set; }
        public int StartNumber { get; set; }
        public int EndNumber { get; set; }
        public decimal Price { get; set; }
        public bool IsCreatedInInspectorate { get; set; }
        /// <summary>
        /// Each block belongs to one region receipt waybill, which also lists the block in its
        /// SpecialDocumentBlock collection.
        /// </summary>
        public long RegionReceiptInvoiceWaybill_Id { get; set; }
        public virtual ICollection<SpecialDocument> SpecialDocument { get; set; } = new List<SpecialDocument>();
        public virtual ICollection<InspectorateSpecialDocumentBlock> InspectorateSpecialDocumentBlock { get; set; } = new List<InspectorateSpecialDocumentBlock>();
    }

    /// <summary>
    /// Часть блока, полученная инспекцией
    /// </summary>
    public class InspectorateSpecialDocumentBlock : DomainObject
    {
        /// <summary>
        /// StartNumber and EndNumber bound the part of the parent block that an inspectorate
        /// received, and InspectorateReceiptInvoiceWaybill_Id names the waybill it arrived with.
        /// </summary>
        public int StartNumber { get; set; }
        public int EndNumber { get; set; }
        public long SpecialDocumentBlock_Id { get; set; }
        public virtual SpecialDocumentBlock SpecialDocumentBlock { get; set; }
        public long InspectorateReceiptInvoiceWaybill_Id { get; set; }
        public virtual InspectorateReceiptInvoiceWaybill InspectorateReceiptInvoiceWaybill { get; set; }
    }

    /// <summary>
    /// Приходная накладная инспекции
    /// </summary>
    public class InspectorateReceiptInvoiceWaybill : DomainObject
    {
        /// <summary>
        /// The collection is created empty, so a new waybill can take blocks without a null check.
        /// </summary>
        public virtual ICollection<InspectorateSpecialDocumentBlock> InspectorateSpecialDocumentBlock { get; set; } = new List<InspectorateSpecialDocumentBlock>();
    }

    /// <summary>
    /// Приходная накладная области
    /// </summary>
    public class RegionReceiptInvoiceWaybill : DomainObject
    {
        public virtual ICollection<SpecialDocumentBlock> SpecialDocumentBlock { get; set; } = new List<SpecialDocumentBlock>();
    }

    /// <summary>
    /// Тип спецпродукции
    /// </summary>
    public class SpecialDocumentType : DomainObject
    {
    }

    /// <summary>
    /// Подтип спецпродукции
    /// </summary>
    public class Subtype : DomainObject
    {
        public string Name { get; set; }
        /// <summary>
        /// Links the subtype to its special document type, such as the values in
        /// PlatformSpecialDocumentTypeConsts.
        /// </summary>
        public long SpecialDocumentType_Id { get; set; }
    }

    /// <summary>
    /// Тип состояния бланка
    /// </summary>
    public class SpecialDocumentStateType : DomainObject
    {
    }
}
