/*
 * Tests the taxi DAOs against a fresh database that already holds physical person number 100.
 * Taxis are written through TestDatabase.AddTaxi, which saves through TaxiDAO with payment
 * document 7 and charge 8, and they are read back in a separate UnitOfWork. This checks what was
 * actually stored, not entities cached in the saving context. The tests cover loading a saved
 * operation with its documents and payment, editing it through TaxiWebDAO, refusing an unknown
 * person, checking validity on a date, and deletion.
 */
using System;
using System.Linq;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Taxi;
using IS.GTNExpert.Platform.Core.Data;
using Xunit;

namespace GTNExpert.Tests
{
    public class TaxiDAOTests
    {
        public TaxiDAOTests()
        {
            TestDatabase.Create();
            TestDatabase.AddPerson(100, "ИВАНОВ");
        }

        [Fact]
        public void Save_StoresNewOperation_GetByIdLoadsIt_EditUpdatesIt()
        {
            long id = TestDatabase.AddTaxi(100, "А001АА51", new DateTime(2026, 1, 10), null, null, "51", 17);
            Taxi taxi;
            using (var unitOfWork = new UnitOfWork(false))
            {
                // Loaded in its own unit of work, so taxi is used detached in the edit below.
                taxi = new TaxiDAO(unitOfWork).GetById(id);
                Assert.Equal(1, taxi.OperationType.Id);
                Assert.Equal(1, taxi.Inspector.Inspectorate_Id);
                Assert.Equal(100, unitOfWork.DbSet<Person>().Find(taxi.Person_Id).Number);
                OperationSpecialDocument document = Assert.Single(taxi.OperationSpecialDocument);
                Assert.Equal(17, document.SpecialDocument.Number);
                Assert.Equal("51", document.SpecialDocument.SpecialDocumentBlock.Serie);
                // Document type 2 is PlatformSpecialDocumentTypeConsts.TaxiResolution, set by
                // AddDocument.
                Assert.Equal(2, document.SpecialDocumentType.Id);
                PaidAction paidAction = Assert.Single(taxi.PaidAction);
                // The numbers 7 and 8 passed to Save in AddTaxi become the payment document Id and
                // the charge Id.
                Assert.Equal(7, paidAction.PaymentDocument_Id);
                Assert.Equal(8, paidAction.Charge_Id);
            }

            taxi.GRZ = "В002ВВ51";
            using (var unitOfWork = new UnitOfWork(false))
            {
                // The entity read in another unit of work is saved with the flag true and charge
                // 9. The reload below finds a single taxi with the new GRZ and one paid action, so
                // the existing row is updated and no copy is added.
                new TaxiWebDAO(unitOfWork).Save(taxi, 1, true, out string error, 100, 7, 9, 8);
                Assert.Null(error);
            }
            using (var unitOfWork = new UnitOfWork(false))
            {
                new TaxiDAO(unitOfWork).Load(id);
                // Load fills the context, and Local.Single confirms that exactly one taxi was
                // loaded.
                taxi = unitOfWork.DbSet<Taxi>().Local.Single();
                Assert.Equal("В002ВВ51", taxi.GRZ);
                Assert.Equal(1, taxi.Inspector.Id);
                Assert.Equal(9, Assert.Single(taxi.PaidAction).Charge_Id);
            }
        }

        [Fact]
        public void Save_UnknownPersonNumber_GivesErrorAndStoresNothing()
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                var taxi = new Taxi { OperationDate = DateTime.Today, OperationType_Id = 1, GRZ = "А001АА51" };
                // Person number 999 does not exist, so Save returns an error message instead of
                // throwing.
                new TaxiDAO(unitOfWork).Save(taxi, 1, false, out string error, 999, null, null, null);
                Assert.NotNull(error);
            }
            // A new unit of work confirms that nothing from the failed save reached the database.
            using (var unitOfWork = new UnitOfWork(false))
                Assert.Empty(unitOfWork.DbSet<Taxi>());
        }

        [Fact]
        public void CheckExists_ValidOnDate_UntilEndOrCancellation()
        {
            TestDatabase.AddTaxi(100, "А001АА51", new DateTime(2026, 1, 10), new DateTime(2027, 1, 10), null, "51", 1);
            TestDatabase.AddTaxi(100, "В002ВВ51", new DateTime(2026, 1, 10), new DateTime(2027, 1, 10), new DateTime(2026, 3, 1), "51", 2);
            TestDatabase.AddTaxi(100, "С003СС51", new DateTime(2026, 1, 10), null, new DateTime(2026, 3, 1), "51", 3);
            using (var unitOfWork = new UnitOfWork(false))
            {
                var dao = new TaxiDAO(unitOfWork);
                // On success the out values are the operation date and the end of validity; after
                // the end date the call returns false and start is null.
                Assert.True(dao.CheckExists("А001АА51", new DateTime(2026, 6, 1), out DateTime? start, out DateTime? end));
                Assert.Equal(new DateTime(2026, 1, 10), start);
                Assert.Equal(new DateTime(2027, 1, 10), end);
                Assert.False(dao.CheckExists("А001АА51", new DateTime(2027, 2, 1), out start, out end));
                Assert.Null(start);

                Assert.True(dao.CheckExists("В002ВВ51", new DateTime(2026, 2, 1), out start, out end));
                // The cancellation date ends validity before EndDateCertificate and is returned as
                // the end, so 2026-04-01 is no longer valid.
                Assert.Equal(new DateTime(2026, 3, 1), end);
                Assert.False(dao.CheckExists("В002ВВ51", new DateTime(2026, 4, 1), out start, out end));
                // Without an end date, validity runs until the cancellation date.
                Assert.True(dao.CheckExists("С003СС51", new DateTime(2026, 2, 1), out start, out end));
                Assert.Equal(new DateTime(2026, 3, 1), end);
            }
        }

        [Fact]
        public void DeleteAndCommit_ByIdAndByEntityOfAnotherUnitOfWork_RemovesDocumentsAndPaidActions()
        {
            long first = TestDatabase.AddTaxi(100, "А001АА51", DateTime.Today, null, null, "51", 1);
            long second = TestDatabase.AddTaxi(100, "В002ВВ51", DateTime.Today, null, null, "51", 2);
            Taxi read;
            using (var unitOfWork = new UnitOfWork(false))
                read = new TaxiDAO(unitOfWork).GetById(second);
            using (var unitOfWork = new UnitOfWork(false))
            {
                new TaxiDAO(unitOfWork).DeleteAndCommit(first);
                // The entity comes from a unit of work that is already disposed; only its Id is
                // used, so it can still be deleted here.
                new TaxiDAO(unitOfWork).DeleteAndCommit(read);
            }
            using (var unitOfWork = new UnitOfWork(false))
            {
                Assert.Empty(unitOfWork.DbSet<Operation>());
                Assert.Empty(unitOfWork.DbSet<OperationSpecialDocument>());
                Assert.Empty(unitOfWork.DbSet<PaidAction>());
                // The operations, their document links and their paid actions are deleted, but
                // both special documents remain.
                Assert.Equal(2, unitOfWork.DbSet<SpecialDocument>().Count());
            }
        }
    }
}
