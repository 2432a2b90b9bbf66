/*
 * Builds a new database for each test and fills it with persons and fully issued taxi permits.
 * Create must run first in every test: it points the program at a new database file built from the
 * schema script and sets the static Current workplace values. AddPerson and AddTaxi each commit in
 * their own UnitOfWork. AddTaxi goes through the normal TaxiDAO.Save path, after AddDocument has
 * built the waybill and block chain that a permit's blank needs.
 */
using System;
using System.Data.Entity;
using System.IO;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.DAL.Taxi;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GTNExpert.Tests
{
    /// <summary>
    /// Новая база данных из скрипта схемы для каждого теста, как при запуске программы
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Runs once before any use, so the Entity Framework configuration is set before any
        /// context is created.
        /// </summary>
        static TestDatabase()
        {
            DbConfiguration.SetConfiguration(new StandInConfiguration());
        }

        public static void Create()
        {
            // A new file name for each call keeps a test from seeing data left by a previous test.
            string connectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), "gtnexpert-" + Guid.NewGuid() + ".db");
            StandInConfiguration.CreateDatabase(connectionString, Path.Combine(AppContext.BaseDirectory, "GTNExpert.sql"));
            // Shared process-wide state, together with Current below; this is why parallel test
            // runs are disabled by the assembly attribute.
            Environment.SetEnvironmentVariable("GTNEXPERT_DB", connectionString);
            Current.RegionCode = 51;
            Current.DbRegionCode = 51;
            Current.InspectorateCode = 2;
            Current.WorkplaceCode = 3;
            // These codes match the values the converter tests use to compute FirstNumber.
            Current.Inspectorate_Id = 1;
        }

        public static void AddPerson(long number, string surname)
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                // Create adds the person to the DbSet; the fields set below are stored by Commit.
                PhysicalPerson person = new PhysicalPersonDAO(unitOfWork).Create();
                person.Number = number;
                person.Surname = surname;
                person.IsActive = true;
                unitOfWork.Commit();
            }
        }

        /// <summary>
        /// Разрешение такси с бланком и оплатой, сохранённое через TaxiDAO
        /// </summary>
        public static long AddTaxi(long personNumber, string grz, DateTime date, DateTime? end, DateTime? cancellation, string serie, int number)
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                // Operation type 1, saved with the dates passed in; a null end or cancellation
                // date means the permit has no end or has not been cancelled.
                var taxi = new Taxi { OperationDate = date, OperationType_Id = 1, GRZ = grz, EndDateCertificate = end, CancellationDate = cancellation };
                taxi.OperationSpecialDocument.Add(new OperationSpecialDocument
                {
                    SpecialDocument = AddDocument(unitOfWork, serie, number),
                    SpecialDocumentType_Id = PlatformSpecialDocumentTypeConsts.TaxiResolution
                });
                // Saved for inspectorate 1 with payment document 7 and charge 8; the test fails
                // here if Save reports an error.
                new TaxiDAO(unitOfWork).Save(taxi, 1, false, out string error, personNumber, 7, 8, null);
                Assert.Null(error);
                // The Id is assigned by the save, so it is read only after Save has run.
                return taxi.Id;
            }
        }

        /// <summary>
        /// Выданный бланк серии serie в новом блоке накладных области и инспекции
        /// </summary>
        private static SpecialDocument AddDocument(UnitOfWork unitOfWork, string serie, int number)
        {
            // A block holding exactly one number, with start and end set to the permit's number.
            var block = new SpecialDocumentBlock { Serie = serie, Subtype_Id = 2, StartNumber = number, EndNumber = number };
            // Add returns the new waybill, so the block is attached to it in the same statement.
            unitOfWork.DbSet<RegionReceiptInvoiceWaybill>().Add(new RegionReceiptInvoiceWaybill()).SpecialDocumentBlock.Add(block);
            block.InspectorateSpecialDocumentBlock.Add(new InspectorateSpecialDocumentBlock
            {
                StartNumber = number,
                EndNumber = number,
                InspectorateReceiptInvoiceWaybill = new InspectorateReceiptInvoiceWaybill()
            });
            var document = new SpecialDocument(number, "", 0, true, block);
            // State code 4 with no inspector; GetFromLocal-style lookups by inspectorate need a
            // state that has an inspector.
            document.SpecialDocumentState.Add(new SpecialDocumentState(DateTime.Today, 4, null, null, null));
            block.SpecialDocument.Add(document);
            return document;
        }
    }
}
