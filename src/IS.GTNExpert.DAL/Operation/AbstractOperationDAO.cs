/*
 * Data access for operations and their parts. Save attaches the operation to the active person
 * with the given number and sets the inspector. It then adds the operation, or marks it as
 * modified, records payment links in a PaidAction and commits everything in one SaveChanges. The
 * two Load methods bring an operation's special documents and paid actions into the context, so
 * its collections can be read while lazy loading is off.
 */
using System;
using System.Data.Entity;
using System.Linq;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Operation
{
    /// <summary>
    /// DAO операции
    /// </summary>
    public abstract class AbstractOperationDAO<TOperation> : BaseDAO<TOperation> where TOperation : Platform.Core.Data.Operation
    {
        protected AbstractOperationDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Сохранение операции: инспектор, действующее лицо с номером personNumber, оплата
        /// </summary>
        /// <param name="errorMessage">Ошибка, если операция не сохранена</param>
        /// <param name="oldCharge_Id">Прежнее начисление, заменяемое при редактировании</param>
        public virtual void Save(TOperation operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            errorMessage = null;
            // Only an active person with this number qualifies; if several match, FirstOrDefault
            // takes one without any defined order.
            Person person = _unitOfWork.DbSet<Person>().FirstOrDefault(x => x.Number == personNumber && x.IsActive);
            if (person == null)
            {
                errorMessage = String.Format("Не найдено действующее лицо с номером {0}", personNumber);
                // On this path the operation is neither added nor committed, and errorMessage is
                // the only signal the caller gets.
                return;
            }
            operation.Inspector_Id = inspector_Id;
            operation.Person = person;
            // A new operation is added. In edit mode an operation the context already tracks keeps
            // its state, and only a detached one is attached as Modified, so that all of its
            // columns are written.
            if (!isEdit)
                DbSet.Add(operation);
            else if (_unitOfWork.Entry(operation).State == EntityState.Detached)
                _unitOfWork.Entry(operation).State = EntityState.Modified;
            // Payment data is touched only when a document or a charge is given; when both are
            // null, the existing paid actions stay unchanged.
            if (paymentDocument_Id.HasValue || charge_Id.HasValue)
            {
                // An existing paid action is reused only when oldCharge_Id is given and matches;
                // for example, an edit with oldCharge_Id 7 updates the entry whose Charge_Id is 7,
                // and with null a new paid action is always added. The search runs in memory, so
                // the collection must already be loaded, for instance through PaidActionDAO.Load.
                PaidAction paidAction = operation.PaidAction.FirstOrDefault(x => oldCharge_Id.HasValue && x.Charge_Id == oldCharge_Id);
                if (paidAction == null)
                {
                    paidAction = new PaidAction();
                    operation.PaidAction.Add(paidAction);
                }
                paidAction.PaymentDocument_Id = paymentDocument_Id;
                paidAction.Charge_Id = charge_Id;
            }
            // A single SaveChanges stores the operation, its person link and its paid actions
            // together.
            _unitOfWork.Commit();
        }
    }

    /// <summary>
    /// DAO спецпродукции операции
    /// </summary>
    public class OperationSpecialDocumentDAO : BaseDAO<OperationSpecialDocument>
    {
        public OperationSpecialDocumentDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Загрузка спецпродукции операции с бланком, блоком и типом
        /// </summary>
        public void Load(long operation_Id)
        {
            // The nested Include loads both the blank and its block along with each row.
            DbSet.Where(x => x.Operation_Id == operation_Id)
                .Include(x => x.SpecialDocument.SpecialDocumentBlock)
                .Include(x => x.SpecialDocumentType)
                .Load();
        }
    }

    /// <summary>
    /// DAO оплаченных действий операции
    /// </summary>
    public class PaidActionDAO : BaseDAO<PaidAction>
    {
        public PaidActionDAO(UnitOfWorkBase unitOfWork)
            : base(unitOfWork)
        { }

        /// <summary>
        /// Загрузка оплаченных действий операции
        /// </summary>
        public void Load(long operation_Id)
        {
            // Load only fills the context and returns nothing.
            DbSet.Where(x => x.Operation_Id == operation_Id).Load();
        }
    }
}
