/*
 * Reads, saves and checks overlaps for passenger-transport permit operations held in the Taxi
 * entity set. GetById loads the operation with its type and inspector. It then asks the
 * special-document DAO and the paid-action DAO, sharing the same unit of work, to load their
 * records for that id. Save delegates to the base operation save. CheckExists looks for an earlier
 * operation on the same GRZ that is still in force on a given date, and reports the window in
 * which it is valid.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.DAL.Operation;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;

namespace IS.GTNExpert.DAL.Taxi
{
    /// <summary>
    /// DAO для операции "Выдача разрешения на деятельность по перевозке пассажиров"
    /// </summary>
    public class TaxiDAO : AbstractOperationDAO<Core.Data.Taxi>
    {
        public TaxiDAO(UnitOfWorkBase context)
            : base(context)
        { }

        /// <summary>
        /// <see cref="AbstractOperationDAO{TOperation}.GetById" />
        /// </summary>
        /// <param name="id">Id операции</param>
        public override Core.Data.Taxi GetById(long id)
        {
            // Single throws if no operation has this id.
            Core.Data.Taxi operation = DbSet.Include(x => x.OperationType).Include(x => x.Inspector).Single(x => x.Id == id);
            // Runs in the same unit of work as the query above, so the loaded records live in the
            // same context as the returned operation.
            new OperationSpecialDocumentDAO(_unitOfWork).Load(id);
            new PaidActionDAO(_unitOfWork).Load(id);
            return operation;
        }
        public void Load(long operation_Id)
        {
            // Eager-loads the operation together with its type, inspector and PaidAction into the
            // context and returns nothing; callers read the tracked entities afterwards.
            DbSet.Where(x=>x.Id == operation_Id)
                .Include(x => x.OperationType)
                .Include(x => x.Inspector)
                .Include(x => x.PaidAction)
                .Load();
        }
        public override void Save(Core.Data.Taxi operation, long inspector_Id, bool isEdit, out string errorMessage, long personNumber, long? paymentDocument_Id, long? charge_Id, long? oldCharge_Id, bool isTrackerEnabled = true)
        {
            IS.GTNExpert.Platform.Core.Data.OperationSpecialDocument docWithType = operation.OperationSpecialDocument.Where(x => (x.SpecialDocumentType_Id ?? x.SpecialDocumentType.Id) == PlatformSpecialDocumentTypeConsts.Checkup).FirstOrDefault();

            base.Save(operation, inspector_Id, isEdit, out errorMessage, personNumber, paymentDocument_Id, charge_Id, oldCharge_Id, true);
            
        }

        /// <summary>
        /// Проверка на существование операции за период
        /// </summary>
        public bool CheckExists(string grz, DateTime operationDate, out DateTime? startDate, out DateTime? endDate)
        {
            startDate = null;
            endDate = null;
            // A record matches when its operation date is strictly before the given date, its
            // certificate end is open or later, and its cancellation is absent or later; a permit
            // that ends exactly on the date does not count.
            var q = DbSet.Where(x => (x.GRZ == grz &&
                                      x.OperationDate < operationDate &&
                                      (x.EndDateCertificate == null ||
                                       x.EndDateCertificate > operationDate) &&
                                      (x.CancellationDate == null || x.CancellationDate > operationDate)));
            // Count and each First call below run as separate queries; no ordering is applied, so
            // with several matches the reported window comes from whichever row is returned first.
            if (q.Count() > 0)
            {
                startDate = q.First().OperationDate;
                // The earlier of cancellation and certificate end wins: a cancellation before the
                // certificate end (or with no end) becomes endDate; otherwise endDate is the
                // certificate end, which stays null for open-ended permits.
                if (q.First().CancellationDate != null &&
                    (q.First().EndDateCertificate == null || q.First().CancellationDate < q.First().EndDateCertificate))
                    endDate = q.First().CancellationDate;
                else
                    endDate = q.First().EndDateCertificate;
            }
            return q.Count() > 0;
        }
    }
}
