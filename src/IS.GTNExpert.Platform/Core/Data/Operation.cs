/*
 * Base data for operations: date, type, inspector, an optional person, and collections of paid
 * actions and special documents. Each reference is held twice, as an _Id scalar and as a
 * navigation property, and ForeignKeyNameConvention pairs the two by name. Child rows point back
 * to their operation through Operation_Id.
 */
using System;
using System.Collections.Generic;

namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>
    /// Операция
    /// </summary>
    public abstract class Operation : DomainObject
    {
        public DateTime OperationDate { get; set; }
        /// <summary>
        /// The _Id scalars are the foreign key columns, so setting the id alone stores the link, as
        /// AbstractOperationDAO.Save does with Inspector_Id.
        /// </summary>
        public long OperationType_Id { get; set; }
        public virtual OperationType OperationType { get; set; }
        public long Inspector_Id { get; set; }
        public virtual Inspector Inspector { get; set; }
        /// <summary>
        /// Nullable, so an operation can exist without a person.
        /// </summary>
        public long? Person_Id { get; set; }
        public virtual Person Person { get; set; }
        /// <summary>
        /// Оплаченные действия
        /// </summary>
        public virtual ICollection<PaidAction> PaidAction { get; set; } = new List<PaidAction>();
        /// <summary>
        /// Спецпродукция операции
        /// </summary>
        public virtual ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; } = new List<OperationSpecialDocument>();
    }

    /// <summary>
    /// Тип операции
    /// </summary>
    public class OperationType : DomainObject
    {
    }

    /// <summary>
    /// Инспектор
    /// </summary>
    public class Inspector : DomainObject
    {
        public long Inspectorate_Id { get; set; }
    }

    /// <summary>
    /// Оплаченное действие операции
    /// </summary>
    public class PaidAction : DomainObject
    {
        /// <summary>
        /// When a paid action is added through the operation's collection, EF fills this key on
        /// save.
        /// </summary>
        public long Operation_Id { get; set; }
        /// <summary>
        /// Платёжный документ
        /// </summary>
        public long? PaymentDocument_Id { get; set; }
        /// <summary>
        /// Начисление
        /// </summary>
        public long? Charge_Id { get; set; }
    }

    /// <summary>
    /// Спецпродукция операции
    /// </summary>
    public class OperationSpecialDocument : DomainObject
    {
        public long Operation_Id { get; set; }
        /// <summary>
        /// The blank and its type are both optional for a row.
        /// </summary>
        public long? SpecialDocument_Id { get; set; }
        public virtual SpecialDocument SpecialDocument { get; set; }
        public long? SpecialDocumentType_Id { get; set; }
        public virtual SpecialDocumentType SpecialDocumentType { get; set; }
    }
}
