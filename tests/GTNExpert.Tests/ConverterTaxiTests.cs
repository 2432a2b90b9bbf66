/*
 * Tests ConverterTaxi against a fresh database for each test. The tests cover creating and finding
 * persons from imported text, numbering persons within the current workplace's range, finding
 * special documents in a local list, and deleting taxi permits in bulk. The constructor calls
 * TestDatabase.Create, which also sets Current to region 51, inspectorate code 2, workplace 3 and
 * inspectorate Id 1, and the expected numbers and regions below follow from those values. Within
 * one test, every converter call shares the _persons list, which the converter both searches and
 * appends to, so later calls find earlier results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Taxi;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.Platform.Core.Data;
using Xunit;

namespace GTNExpert.Tests
{
    public class ConverterTaxiTests
    {
        /// <summary>
        /// Number of the first person at the current workplace: ((51*1000+2)*1000+3)*10000000+1 =
        /// 510020030000001, with sequence part 1.
        /// </summary>
        private static readonly long FirstNumber = DomainObject.GetNumber(51, 2, 3, 1);
        private readonly List<string> _log = new List<string>();
        private readonly ConverterTaxi _converter;
        /// <summary>
        /// In-memory person list passed to every CreatePerson, CreatePersonMurmansk and
        /// GetPersonNumber call; the converter searches it and adds to it.
        /// </summary>
        private readonly List<Person> _persons = new List<Person>();

        public ConverterTaxiTests()
        {
            TestDatabase.Create();
            // Messages passed to the first callback are collected in _log; the second callback
            // takes two values and does nothing.
            _converter = new ConverterTaxi(_log.Add, (current, count) => { });
        }

        [Fact]
        public void CreatePerson_IPWithLongAddress_FoundAgainByName()
        {
            // The address fields are read in order: citizenship code, index, region name,
            // district, city, locality, street, then house, korpus, building and flat. The name
            // and text values are expected in upper case.
            var person = (PhysicalPerson)_converter.CreatePerson("ИП Иванов Иван Иванович", "", "519000000001",
                "643,183038,московская область,Кольский р-н,Мурманск,пос. Мурмаши,ул. Ленина,1,2,3,4", null, "импорт", 1, _log.Add, _persons);

            Assert.Equal(PhysicalPersonTypeConsts.IP, person.PhysicalPersonType.Id);
            Assert.Equal("ИП ИВАНОВ ИВАН ИВАНОВИЧ", person.Name);
            Assert.Equal(new[] { "ИВАНОВ", "ИВАН", "ИВАНОВИЧ" }, new[] { person.Surname, person.Firstname, person.Middlename });
            Assert.Equal("519000000001", person.Inn);
            Assert.Equal(643, person.Citizenship.CountryCode);
            Assert.Equal(FirstNumber, person.Number);
            Assert.Equal(new[] { "183038", "Кольский р-н", "Мурманск", "ул. Ленина", "пос. Мурмаши", "1", "2", "3", "4" },
                new[] { person.Address.Index, person.Address.District, person.Address.City, person.Address.Street, person.Address.Locality,
                    person.Address.House, person.Address.Korpus, person.Address.Building, person.Address.Flat });
            // The region comes from the third address field: Id 2, code 50, not the current region
            // 51.
            Assert.Equal(2, person.Region_Id);
            Assert.Equal(50, person.Region.Code);
            // A new person is appended to _persons exactly once.
            Assert.Same(person, Assert.Single(_persons));

            // A lookup by name ignores case and the "ИП " prefix, so these calls return the
            // existing object and add nothing to the list.
            Assert.Same(person, _converter.CreatePerson("ип иванов иван иванович", "", "", "", null, null, 1, _log.Add, _persons));
            Assert.Same(person, _converter.CreatePerson("Иванов Иван Иванович", "", "", "", null, null, 1, _log.Add, _persons));
            Assert.Single(_persons);
        }

        [Fact]
        public void CreatePerson_PrivateWithShortAddress_JuridicalWithoutAddress()
        {
            // With only two address fields, the whole address is joined with a space into City,
            // and the region falls back to the current code 51.
            var physical = (PhysicalPerson)_converter.CreatePerson("Петров Петр Петрович", "", "", "Мурманск,ул. Ленина", null, null, 1, _log.Add, _persons);
            Assert.Equal(PhysicalPersonTypeConsts.PrivatePerson, physical.PhysicalPersonType.Id);
            Assert.Equal("Мурманск ул. Ленина", physical.Address.City);
            Assert.Equal(51, physical.Region.Code);

            // An organisation name gives a JuridicalPerson; a missing OGRN is stored as
            // "Отсутствует", and the fifth argument becomes the upper-cased Locality.
            var juridical = (JuridicalPerson)_converter.CreatePerson("ООО \"Такси\"", "", "5190000001", "", "Кола", null, 1, _log.Add, _persons);
            Assert.Equal("ООО \"ТАКСИ\"", juridical.Name);
            Assert.Equal("Отсутствует", juridical.Ogrn);
            Assert.Equal("5190000001", juridical.Inn);
            Assert.Equal(JuridicalPersonTypeConsts.JuridicalPerson, juridical.JuridicalPersonType.Id);
            Assert.Equal("КОЛА", juridical.Address.Locality);
            Assert.Equal(51, juridical.Region.Code);
            // Each new person takes the next number in the workplace range, so the second person
            // gets a higher number than the first.
            Assert.True(juridical.Number > physical.Number);
        }

        [Fact]
        public void CreatePersonMurmansk_IPFromOrgForm_HighestVersionOfSameName()
        {
            // The last text argument "ИП" marks the person as an individual entrepreneur even when
            // the name has no prefix.
            var person = (PhysicalPerson)_converter.CreatePersonMurmansk("Сидоров Иван Петрович", "", "", "", "Мурманск", null, 1, "ИП", _log.Add, _persons);
            Assert.Equal(PhysicalPersonTypeConsts.IP, person.PhysicalPersonType.Id);
            Assert.Equal("СИДОРОВ ИВАН ПЕТРОВИЧ", person.Name);
            // A leading "ИП " in the name is removed before the name is split into surname, first
            // name and middle name.
            person = (PhysicalPerson)_converter.CreatePersonMurmansk("ИП Кузнецов Олег Иванович", "", "", "", "Мурманск", null, 1, "ИП", _log.Add, _persons);
            Assert.Equal(new[] { "КУЗНЕЦОВ", "ОЛЕГ", "ИВАНОВИЧ" }, new[] { person.Surname, person.Firstname, person.Middlename });

            var older = new PhysicalPerson { Surname = "ПЕТРОВ", Firstname = "ПЕТР", Middlename = "ПЕТРОВИЧ", Version = 1 };
            var newer = new PhysicalPerson { Surname = "ПЕТРОВ", Firstname = "ПЕТР", Middlename = "ПЕТРОВИЧ", Version = 2 };
            _persons.AddRange(new[] { older, newer });
            // When several persons share the name, the one with the highest Version is returned (2
            // here, not 1).
            Assert.Same(newer, _converter.CreatePersonMurmansk("Петров Петр Петрович", "", "", "", "", null, 1, "", _log.Add, _persons));
        }

        [Fact]
        public void GetPersonNumber_NextInWorkplaceRangeOfCurrentInspectorate()
        {
            // An empty list gives the first number of the range, FirstNumber.
            Assert.Equal(FirstNumber, _converter.GetPersonNumber(_persons));
            _persons.Add(new JuridicalPerson { Inspectorate_Id = 1, Number = FirstNumber + 4 });
            // Same inspectorate but workplace 4: outside the current range, so it is ignored even
            // though its number is larger.
            _persons.Add(new JuridicalPerson { Inspectorate_Id = 1, Number = DomainObject.GetNumber(51, 2, 4, 9) });
            // A number in range but from inspectorate 2 is ignored too, so the result is the
            // largest matching number + 1 = FirstNumber + 5.
            _persons.Add(new JuridicalPerson { Inspectorate_Id = 2, Number = FirstNumber + 8 });
            Assert.Equal(FirstNumber + 5, _converter.GetPersonNumber(_persons));
        }

        [Fact]
        public void GetFromLocal_DocumentOfSerieNumberSubtypeAndInspectorate()
        {
            var block = new SpecialDocumentBlock { Serie = "51", Subtype_Id = 2 };
            // Both documents share one block (serie "51", subtype 2). Only number 7 has a state
            // whose inspector belongs to inspectorate 1.
            var document = new SpecialDocument(7, "", 0, true, block);
            document.SpecialDocumentState.Add(new SpecialDocumentState(DateTime.Today, 2, null, null, new Inspector { Inspectorate_Id = 1 }));
            var documents = new List<SpecialDocument> { new SpecialDocument(6, "", 0, true, block), document };

            // Arguments are serie, number, subtype Id, document list and inspectorate Id. A match
            // needs all four to agree; changing any one of them gives null.
            Assert.Same(document, _converter.GetFromLocal("51", 7, 2, documents, 1));
            Assert.Null(_converter.GetFromLocal("51", 7, 2, documents, 2));
            Assert.Null(_converter.GetFromLocal("50", 7, 2, documents, 1));
            Assert.Null(_converter.GetFromLocal("51", 7, 1, documents, 1));
        }

        [Fact]
        public void DeleteAllTaxi_RemovesTaxisOfRegionSerieWithPersonsBlocksAndWaybills()
        {
            TestDatabase.AddPerson(100, "ИВАНОВ");
            TestDatabase.AddPerson(200, "ПЕТРОВ");
            TestDatabase.AddPerson(300, "СИДОРОВ");
            TestDatabase.AddTaxi(100, "А001АА51", DateTime.Today, null, null, "51", 1);
            TestDatabase.AddTaxi(200, "В002ВВ51", DateTime.Today, null, null, "51", 2);
            long otherOfKept = TestDatabase.AddTaxi(200, "Е003ЕЕ77", DateTime.Today, null, null, "77", 3);
            // Persons 200 and 300 also own taxis of serie "77", which must survive the deletion.
            long otherSerie = TestDatabase.AddTaxi(300, "К004КК77", DateTime.Today, null, null, "77", 4);

            // Only the two taxis of serie "51", the current region code, are removed, and the call
            // returns that count.
            Assert.Equal(2, _converter.DeleteAllTaxi(1));

            using (var unitOfWork = new UnitOfWork(false))
            {
                Assert.Equal(new[] { otherOfKept, otherSerie }, unitOfWork.DbSet<Taxi>().Select(x => x.Id).OrderBy(x => x));
                // Person 100 is deleted because no taxi remains for it. Person 200 stays because
                // its serie "77" taxi is still there.
                Assert.Equal(new long?[] { 200, 300 }, unitOfWork.DbSet<Person>().Select(x => x.Number).OrderBy(x => x));
                Assert.Equal(new[] { "77", "77" }, unitOfWork.DbSet<SpecialDocumentBlock>().Select(x => x.Serie));
                // Each AddTaxi creates one waybill, block, inspectorate block, document and state,
                // so two of each remain with the two kept taxis.
                Assert.Equal(2, unitOfWork.DbSet<RegionReceiptInvoiceWaybill>().Count());
                Assert.Equal(2, unitOfWork.DbSet<InspectorateReceiptInvoiceWaybill>().Count());
                Assert.Equal(2, unitOfWork.DbSet<InspectorateSpecialDocumentBlock>().Count());
                Assert.Equal(2, unitOfWork.DbSet<SpecialDocument>().Count());
                Assert.Equal(2, unitOfWork.DbSet<SpecialDocumentState>().Count());
            }
        }
    }
}
