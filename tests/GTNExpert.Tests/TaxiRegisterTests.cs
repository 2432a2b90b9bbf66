/*
 * Tests the register reads over the taxi view. The constructor creates five permits with different
 * states, all checked on the fixed date Now (2026-06-01). Person 100 has a current permit, a
 * permit with no end date, an expired one and a cancelled one; person 200 has one permit that no
 * query for person 100 should return. TaxiViewDAO is checked for per-person lookup, lookup by
 * serie, number and GRZ, and deletion; TaxiViewNewDAO is checked for its query parameter modes.
 */
using System;
using System.Linq;
using IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Taxi;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Taxi;
using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace GTNExpert.Tests
{
    public class TaxiRegisterTests
    {
        private static readonly DateTime Now = new DateTime(2026, 6, 1);
        private readonly long _current, _termless, _expired, _cancelled;

        public TaxiRegisterTests()
        {
            TestDatabase.Create();
            TestDatabase.AddPerson(100, "ИВАНОВ");
            TestDatabase.AddPerson(200, "ПЕТРОВ");
            _current = TestDatabase.AddTaxi(100, "А001АА51", new DateTime(2026, 2, 1), new DateTime(2027, 1, 1), null, "51", 1);
            _termless = TestDatabase.AddTaxi(100, "В002ВВ51", new DateTime(2026, 1, 5), null, null, "51", 2);
            // Ended 2026-01-01, before Now, so this permit is archived.
            _expired = TestDatabase.AddTaxi(100, "Е003ЕЕ51", new DateTime(2025, 1, 1), new DateTime(2026, 1, 1), null, "51", 3);
            // Cancelled 2026-03-01, before Now, so this permit is archived even though its end
            // date is later.
            _cancelled = TestDatabase.AddTaxi(100, "К004КК51", new DateTime(2026, 1, 10), new DateTime(2027, 1, 1), new DateTime(2026, 3, 1), "51", 4);
            TestDatabase.AddTaxi(200, "М005ММ51", new DateTime(2026, 3, 1), new DateTime(2027, 1, 1), null, "51", 5);
        }

        [Fact]
        public void GetByPersonNumber_CurrentOrArchived_OfThatPersonByStartDate()
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                var dao = new TaxiViewDAO(unitOfWork);
                // Results are ordered by start date: termless (Jan 5) comes before current (Feb
                // 1), and the expired and cancelled permits appear only with the archive flag.
                Assert.Equal(new[] { _termless, _current }, dao.GetByPersonNumber(100, false, Now).Select(x => x.Id));
                Assert.Equal(new[] { _expired, _cancelled }, dao.GetByPersonNumber(100, true, Now).Select(x => x.Id));
            }
        }

        [Fact]
        public void GetBySpecDocAndGRZ_FindsRecordOrNull_DeleteAndCommitRemovesIt()
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                var dao = new TaxiViewDAO(unitOfWork);
                var record = dao.GetBySpecDocAndGRZ("51", 1, "А001АА51");
                Assert.Equal(_current, record.Id);
                Assert.Equal(100, record.PersonNumber);
                Assert.Equal(new DateTime(2027, 1, 1), record.EndDateCertificate);
                // The number must match too: serie "51" with number 2 belongs to another GRZ, so
                // this gives null.
                Assert.Null(dao.GetBySpecDocAndGRZ("51", 2, "А001АА51"));

                dao.DeleteAndCommit(_current);
                Assert.Null(dao.GetBySpecDocAndGRZ("51", 1, "А001АА51"));
                // Deleting through the view DAO also removes the Taxi row.
                Assert.Null(unitOfWork.DbSet<IS.GTNExpert.Core.Data.Taxi>().Find(_current));
            }
        }

        [Fact]
        public void TaxiViewNewDAO_PersonRecordsOnDate_PeriodOfView_AndParamErrors()
        {
            using (var unitOfWork = new UnitOfWork(false))
            {
                var dao = new TaxiViewNewDAO(unitOfWork);
                // With IsFromView false, the records are person 100's permits that are valid (or,
                // with IsArchive, no longer valid) on DateCertificate.
                var param = new TaxiQueryParam { IsFromView = false, IsArchive = false, PersonNumber = 100, DateCertificate = Now };
                Assert.Equal(new[] { _current, _termless }, dao.GetByParam(param).Select(x => x.Id).OrderBy(x => x));
                param.IsArchive = true;
                Assert.Equal(new[] { _expired, _cancelled }, dao.GetByParam(param).Select(x => x.Id).OrderBy(x => x));

                var period = new TaxiQueryParam { BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 1, 31) };
                // A period parameter without the person fields returns records that start in
                // January 2026: termless (Jan 5) and cancelled (Jan 10). The expired permit, which
                // only ends on Jan 1, is not included.
                Assert.Equal(new[] { _termless, _cancelled }, dao.GetByParam(period).Select(x => x.Id).OrderBy(x => x));

                param.IsArchive = null;
                // Person mode requires IsArchive; leaving it null throws with this message, and a
                // plain BaseQueryParam is rejected.
                Assert.Equal("не заполнено поле Архив", Assert.Throws<Exception>(() => dao.GetByParam(param)).Message);
                Assert.Throws<Exception>(() => dao.GetByParam(new BaseQueryParam()));
            }
        }
    }
}
