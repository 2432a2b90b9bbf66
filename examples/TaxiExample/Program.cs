/*
 * Builds a fresh database file in the temp folder from a SQL script and points the GTNEXPERT_DB
 * variable at it, so every UnitOfWork opens that file. It also sets the static workplace values in
 * Current. A first unit of work commits an active physical person with number 1 and then saves two
 * taxi permits for that person through TaxiDAO. A second, separate unit of work reads permit 1
 * back, asks CheckExists whether its plate is valid on a given date and prints the period found.
 */
using System;
using System.Data.Entity;
using System.IO;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.DAL.Taxi;
using IS.GTNExpert.Platform.Common;
using SqlServerStandIn;

// Пример: два разрешения такси одного лица, загрузка одного и проверка его ГРЗ на дату
DbConfiguration.SetConfiguration(new StandInConfiguration());
string file = Path.Combine(Path.GetTempPath(), "gtnexpert-example.db");
// Deleting the previous file makes each run start from the script alone; File.Delete does nothing
// when the file is absent.
File.Delete(file);
string connectionString = "Data Source=" + file;
StandInConfiguration.CreateDatabase(connectionString, Path.Combine(AppContext.BaseDirectory, "GTNExpert.sql"));
// UnitOfWork reads this variable in its constructor, so it must be set before the first unit of
// work is created.
Environment.SetEnvironmentVariable("GTNEXPERT_DB", connectionString);
Current.RegionCode = 51;
Current.DbRegionCode = 51;
Current.Inspectorate_Id = 1;

using (var unitOfWork = new UnitOfWork(false))
{
    PhysicalPerson person = new PhysicalPersonDAO(unitOfWork).Create();
    person.Number = 1;
    person.Surname = "ИВАНОВ";
    person.IsActive = true;
    // The commit has to come before the saves, because AbstractOperationDAO.Save finds the person
    // with a database query on Number and IsActive, and such a query does not see entities that
    // were only added to the context.
    unitOfWork.Commit();

    var dao = new TaxiDAO(unitOfWork);
    var first = new Taxi { OperationDate = new DateTime(2026, 1, 15), OperationType_Id = 1, GRZ = "А123ВС51", EndDateCertificate = new DateTime(2031, 1, 15) };
    var second = new Taxi { OperationDate = new DateTime(2026, 2, 1), OperationType_Id = 1, GRZ = "К456МН51", EndDateCertificate = new DateTime(2031, 2, 1) };
    dao.Save(first, 1, false, out string error, 1, null, null, null);
    dao.Save(second, 1, false, out error, 1, null, null, null);
    Console.WriteLine("Сохранены разрешения {0} и {1}", first.Id, second.Id);
}

using (var unitOfWork = new UnitOfWork(false))
{
    var dao = new TaxiDAO(unitOfWork);
    // A new unit of work starts with an empty context, so GetById loads the permit from the
    // database rather than returning the object saved above.
    Taxi taxi = dao.GetById(1);
    DateTime date = new DateTime(2026, 6, 1);
    bool exists = dao.CheckExists(taxi.GRZ, date, out DateTime? start, out DateTime? end);
    Console.WriteLine("Разрешение {0}: ГРЗ {1}, инспектор {2}", taxi.Id, taxi.GRZ, taxi.Inspector.Id);
    Console.WriteLine("На {0:dd.MM.yyyy} действует: {1}, период {2:dd.MM.yyyy} - {3:dd.MM.yyyy}", date, exists, start, end);
}
