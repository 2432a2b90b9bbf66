/*
 * Turns loosely formatted text about taxi holders into domain records through one shared unit of
 * work. Person names are matched against a caller-supplied person list or added to it,
 * comma-separated address strings become Address values with a looked-up region, and special
 * documents are found in a caller-supplied list or created as one-number blocks on the given
 * receipt waybills. The caller's lists act as in-memory caches, so the same list instances must be
 * passed across calls for matching and numbering to see earlier results. A constructor must run
 * first, because it derives the two-character series that DeleteAllTaxi uses to choose the taxis
 * and waybills it removes through separate units of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.Core.Data.Consts;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.NSI;
using IS.GTNExpert.DAL.SpecialDocument;
using IS.GTNExpert.DAL.Operation;
using IS.GTNExpert.DAL.Taxi;

namespace DAL.Taxi
{
    /// <summary>
    /// Converter база данных такси
    /// </summary>
    public class ConverterTaxi
    {
        /// <summary>
        /// Объект unitOfWork
        /// </summary>
        UnitOfWork _unitOfWork;
        /// <summary>
        /// Делегат: добавить лог сообшения
        /// </summary>
        AddLog _addLog;
        /// <summary>
        /// Делегат: перемещения по progresBar
        /// </summary>
        /// <param name="current">Тикущая позиция</param>
        /// <param name="count">Всего</param>
        public delegate void GoProgresBar(int current, int count);
        /// <summary>
        /// Делегат: добавить лог сообшения
        /// </summary>
        /// <param name="message">Сообщение</param>
        public delegate void AddLog(string message);
        /// <summary>
        /// Делегат перемещения по progeesbar
        /// </summary>
        GoProgresBar _goProgresBar;
        /// <summary>
        /// Количество Мурманских
        /// </summary>
        /// <param name="x">В запись</param>
        /// <returns>Возвращает</returns>
        private int getCountMurmansk(int x)
        {
            // Returns its argument unchanged.
            return x;
        }
        /// <summary>
        /// Нет
        /// </summary>
        string NO = "Отсутствует";
        /// <summary>
        /// Серия
        /// </summary>
        string _serie = "";
        /// <summary>
        /// Конструктор быза данных такси
        /// </summary>
        /// <param name="addLog">добавить лог</param>
        public ConverterTaxi(AddLog addLog)
        {
            // All database lookups and DAOs in the class, apart from those in DeleteAllTaxi, use
            // this one unit of work, so entities created by different calls share it.
            _unitOfWork = new UnitOfWork(false);
            _addLog = addLog;
            // The series is the region code padded to two characters: code 7 gives "07", 51 stays
            // "51", and a three-digit code stays three characters. DeleteAllTaxi compares block
            // series against it.
            var regionNameForSerie = Current.RegionCode.ToString();
            if (regionNameForSerie.Length == 1) _serie = "0" + regionNameForSerie;
            else _serie = regionNameForSerie;

        }
        /// <summary>
        /// Конструктор базы данных такси
        /// </summary>
        /// <param name="addLog">Добавтить лог</param>
        /// <param name="goProgresBar">Переместиться по progress</param>
        public ConverterTaxi(AddLog addLog, GoProgresBar goProgresBar)
        {
            // Same setup as the one-argument constructor, plus the progress callback; the other
            // constructor leaves that callback null.
            _unitOfWork = new UnitOfWork(false);
            _addLog = addLog;
            _goProgresBar = goProgresBar;
            var regionNameForSerie = Current.RegionCode.ToString();
            if (regionNameForSerie.Length == 1) _serie = "0" + regionNameForSerie;
            else _serie = regionNameForSerie;


        }
        /// <summary>
        /// Очистить числовое значение в строке
        /// </summary>
        /// <param name="number">Число</param>
        /// <returns>Возвращает строку без пробелов с заменой букв O на 0</returns>
        private string ClearIntValueInString(string number)
        {
            // Letters are replaced before trimming and space removal, so " O 1 2" becomes "012". A
            // null argument throws from Replace.
            return ReplaceLatterOon0(number).Trim().Replace(" ", "");
        }
        /// <summary>
        /// Заменить букву O на цифру 0
        /// </summary>
        /// <param name="number">Номер</param>
        /// <returns>Возвращает номер</returns>
        private string ReplaceLatterOon0(string number)
        {
            // Latin upper and lower O are mapped here and the Cyrillic pair below, so a digit
            // typed as a look-alike letter still parses; other letters are left unchanged.
            number = number.Replace('O', '0');
            number = number.Replace('o', '0');
            number = number.Replace('о', '0'); //русская буква о в малаленькую цифорку
            number = number.Replace('О', '0');//русская буква О 
            return number;
        }
        /// <summary>
        /// Проверка ошибки в числе
        /// </summary>
        /// <param name="num">Число</param>
        /// <returns>Возвращает true если ошибка</returns>
        private bool StrToIntError(string num)
        {
            // Cleans the same way as ClearIntValueInString, so a string this method accepts can be
            // passed to Convert.ToInt32 after that cleaning. A null argument throws here.
            num = ReplaceLatterOon0(num.Trim().Replace(" ", ""));
            bool err = false;
            // Empty or blank input counts as an error; the loop below then has nothing to reject,
            // so the flag set here is what is returned.
            if (string.IsNullOrEmpty(num) || string.IsNullOrWhiteSpace(num)) err = true;
            for (int i = 0; i < num.Length; i++)
            {
                // Only ASCII digits pass, so "-5" and "1.5" both return true. Length is not
                // checked, so a long digit run returns false yet can still overflow Int32 when
                // converted.
                if (num[i] != '0' && num[i] != '1' && num[i] != '2' && num[i] != '3' && num[i] != '4' && num[i] != '5' && num[i] != '6' && num[i] != '7' && num[i] != '8' && num[i] != '9')
                {
                    err = true;
                    break;
                }
            }
            return err;
        }
        /// <summary>
        /// Получить адрес по строке
        /// </summary>
        /// <param name="address">Адрес</param>
        /// <param name="isSearchOnCode">Искать по коду</param>
        /// <param name="regionCode">Код области</param>
        /// <param name="addLog">Добавить лог</param>
        /// <returns>Возвращает адрес</returns>
        private Address GetAddressbyString(string address, bool isSearchOnCode, int regionCode, AddLog addLog)
        {
            // Addresses are comma-separated. With more than eight parts, part 2 is taken as the
            // region name; otherwise the parts are copied into eleven empty-filled slots and no
            // region name is read. For "a,b,c,d,e,f,g,h,i,j,k" the region name looked up is "C".
            string[] arr = address.Split(',');
            int countAddress = arr.Count();
            string regionUpper = "";
            if (arr.Count() > 8)
            {
                regionUpper = arr[2].ToUpper();
            }
            else
            {
                var tempArr = arr;
                arr = new string[11] { "", "", "", "", "", "", "", "", "", "", "" };
                for (int i = 0; i < tempArr.Count(); i++)
                {
                    arr[i] = tempArr[i];
                }
            }

            Region region = null;

            try
            {
                // The region is resolved in up to four steps, each only if the earlier ones found
                // nothing: by uppercased name from part 2, by Current.DbRegionCode when
                // isSearchOnCode is set, by part 2 read as a number, and finally by
                // Current.RegionCode.
                if (regionUpper != "")
                {
                    // SingleOrDefault throws when two regions share the name; the catch below
                    // turns that into an ApplicationException.
                    region = _unitOfWork.DbSet<Region>().SingleOrDefault(x => x.Name.ToUpper() == regionUpper);
                }
                if (isSearchOnCode && region == null)
                    region = _unitOfWork.DbSet<Region>().SingleOrDefault(x => x.Code == Current.DbRegionCode);
                if (region == null)//код в строке не соответствует коду базы мурманской области
                {
                    int codeRegionFromString;
                    // An empty part 2, as with eight or fewer parts, fails the digit check and
                    // falls to the current region code. A part such as " 5 1" is cleaned to "51"
                    // and looks up the region with Code 51.
                    if (!StrToIntError(regionUpper.Trim()))
                    {
                        codeRegionFromString = Convert.ToInt32(ClearIntValueInString(regionUpper));
                        region = _unitOfWork.DbSet<Region>().SingleOrDefault(x => x.Code == codeRegionFromString);
                    }
                    else region = _unitOfWork.DbSet<Region>().SingleOrDefault(x => x.Code == Current.RegionCode);
                }
            }
            catch
            {
                // Any lookup or conversion failure above, including an Int32 overflow of a long
                // digit run, surfaces as this exception with the raw address; the original
                // exception is not kept.
                throw new ApplicationException(String.Format("Критическая ошибка в адресе {0}.Не найдена область в с правочнике. ", address));
            }
            try
            {
                // Thirteen slots hold at most thirteen parts; an address with more parts overruns
                // the array, and the catch below reports it.
                string[] addresArray = new string[13] { "", "", "", "", "", "", "", "", "", "", "", "", "" };

                for (int i = 0; i < arr.Count(); i++)
                {
                    addresArray[i] = arr[i];
                }

                // When the first four parts are empty, the name of the region with code regionCode
                // is cut out of the raw text. If a space follows the name, everything from the
                // name through that space is removed, so ",,,,Abc obl street" with name "Abc"
                // becomes ",,,,obl street". Without a later space, "Abc." and then "Abc" are
                // removed everywhere.
                if (String.IsNullOrEmpty(addresArray[0]) && String.IsNullOrEmpty(addresArray[1]) && String.IsNullOrEmpty(addresArray[2]) && String.IsNullOrEmpty(addresArray[3]))
                {
                    // If no region has code regionCode, region1 is null and the next line throws,
                    // which the catch below reports.
                    var region1 = _unitOfWork.DbSet<Region>().SingleOrDefault(x => x.Code == regionCode);
                    int numberRegionInAddress = address.IndexOf(region1.Name);
                    if (numberRegionInAddress != -1)
                    {
                        var temp = address.IndexOf(" ", numberRegionInAddress + region1.Name.Count());
                        if (temp != -1)
                        {
                            address = address.Remove(numberRegionInAddress, temp - numberRegionInAddress + 1);
                        }
                        else
                        {
                            address = address.Replace(region1.Name + ".", "");
                            address = address.Replace(region1.Name, "");
                        }
                    }
                }
                // Fewer than ten parts keep the whole text in one field with commas turned into
                // spaces, untrimmed. Nine parts still go this way even though part 2 named the
                // region. Ten or more parts fill the fields by position: 1, 3, 4, 6, 5, two empty
                // fields, then 7 to 10; part 0 is not used.
                if (countAddress < 10)
                {
                    // region.Id throws if every lookup above returned null, and the catch reports
                    // it.
                    return new Address("", "", address.Replace(",", " "), "", "", "", "", "", "", "", "", region.Id, region.Name);
                }
                else
                {
                    return new Address(addresArray[1], addresArray[3], addresArray[4], addresArray[6], addresArray[5], "", "", addresArray[7], addresArray[8], addresArray[9], addresArray[10], region.Id, region.Name);
                }
            }
            catch
            {
                // The message carries the address after any region-name removal above.
                throw new ApplicationException(String.Format("Критическая ошибка в адресе {0}.", address));
            }

        }

        /// <summary>
        /// Создать лицо
        /// </summary>
        /// <param name="name">Наименование</param>
        /// <param name="ogrn">OGRN</param>
        /// <param name="inn">ИНН</param>
        /// <param name="address">Адрес</param>
        /// <param name="city">Гороод</param>
        /// <param name="note">Примечания</param>
        /// <param name="inspectorateId">ID инспекции</param>
        /// <param name="addLog">Добавить лог</param>
        /// <param name="listPerson">Список лиц</param>
        /// <returns>Возвращает лицо</returns>
        public Person CreatePerson(string name, string ogrn, string inn, string address, string city, string note, long inspectorateId, AddLog addLog, List<Person> listPerson)
        {
            // Returns an existing person from listPerson whose name matches. Otherwise it builds a
            // new physical or juridical person, appends it to listPerson and returns it.
            Person person = null;
            if (city == null) city = "";
            int?countryCode = 0;
            #region "Поиск совпадения"
            // Matching compares the trimmed, uppercased input with the uppercased stored names:
            // FullnameWithActiveType for physical persons and Fullname for juridical ones.
            // findPersons is a deferred query, so each Count and First below reruns it over the
            // list.
            var findPersons = listPerson.Where(x => (x is PhysicalPerson && ((PhysicalPerson)x).FullnameWithActiveType.ToUpper() == name.Trim().ToUpper()) || (x is JuridicalPerson) && x.Fullname.ToUpper() == name.Trim().ToUpper());

            // Only a name containing no "ИП " anywhere gets a second pass against the plain
            // Fullname of physical persons. A prefixed name must therefore match
            // FullnameWithActiveType.
            if (findPersons.Count() == 0 && name.Trim().ToUpper().IndexOf("ИП ") == -1)
            {
                findPersons = listPerson.Where(x => (x is PhysicalPerson && ((PhysicalPerson)x).Fullname.ToUpper() == name.Trim().ToUpper()) || (x is JuridicalPerson) && x.Fullname.ToUpper() == name.Trim().ToUpper());

            }

            // With several matches, the first one holding the highest Version wins; Max(...).Value
            // throws if every match has a null Version.
            if (findPersons.Count() > 1)
            {
                int max = findPersons.Max(x => x.Version).Value;
                person = findPersons.First(x => x.Version == max);
            }
            else if (findPersons.Count() == 1)
            {
                person = findPersons.First();
            }
            #endregion


            //Ищем физика
            if (person == null)
            {
                //физическое лицо

                if (name.Trim().ToUpper().IndexOf("ИП ") == 0 || name.Trim().Replace("  ", " ").Split(' ').Count() == 3 && name.IndexOf('"') == -1)
                {
                    // A new person is physical when the trimmed name starts with "ИП ", or when it
                    // splits into exactly three space-separated words and has no double quote,
                    // since && binds before ||. Anything else, such as "A B" or a quoted
                    // three-word name, becomes juridical. fullName keeps the uppercased input,
                    // prefix included, for the IP Name.
                    string fullName = name.ToUpper();

                    bool isIP = false;

                    if (name.Trim().ToUpper().IndexOf("ИП ") == 0)
                    {
                        // Drops the first three characters of the untrimmed name, then trims; "ИП
                        // A B C D" leaves "A B C D".
                        name = name.Substring(3, name.Length - 3).Trim();
                        isIP = true;
                    }

                    // The first token becomes Surname, the second Firstname, and every later token
                    // joins Middlename. "A B C D" gives Surname A, Firstname B and Middlename "C
                    // D". A missing surname or first name is stored as NO.
                    string[] fios = name.Replace("  ", " ").Split(' ');

                    person = new PhysicalPersonDAO(_unitOfWork).Create();

                    ((PhysicalPerson)person).Surname = !String.IsNullOrEmpty(fios[0]) && !String.IsNullOrWhiteSpace(fios[0]) ? fios[0].ToUpper() : NO;

                    for (int i = 2; i < fios.Count(); i++)
                    {
                        ((PhysicalPerson)person).Middlename = (((PhysicalPerson)person).Middlename + " " + fios[i].ToUpper()).Trim();
                    }

                    ((PhysicalPerson)person).Firstname = fios.Count() > 1 && !String.IsNullOrWhiteSpace(fios[1]) ? fios[1].ToUpper() : NO;

                    ((PhysicalPerson)person).ActivityType = _unitOfWork.DbSet<ActivityType>().Single(x => x.Id == ActivityTypeConsts.OtherOrganization);
                    ((PhysicalPerson)person).BirthDate = DateHelper.GtnBeginDate;
                    ((PhysicalPerson)person).Birthplace = NO;
                    ((PhysicalPerson)person).Sex = true;
                    // INN is set only when non-blank, leaving whatever the DAO's Create gave
                    // otherwise; the juridical branch does the same.
                    if (!string.IsNullOrWhiteSpace(inn)) person.Inn = inn;
                    // Only the IP branch sets Name, to the uppercased original text with its
                    // prefix; a private person gets type PrivatePerson and no Name here.
                    if (isIP)
                    {
                        ((PhysicalPerson)person).PhysicalPersonType = _unitOfWork.DbSet<PhysicalPersonType>().Single(x => x.Id == PhysicalPersonTypeConsts.IP);
                        ((PhysicalPerson)person).Name = fullName;
                    }
                    else
                    {
                        ((PhysicalPerson)person).PhysicalPersonType = _unitOfWork.DbSet<PhysicalPersonType>().Single(x => x.Id == PhysicalPersonTypeConsts.PrivatePerson);
                    }
                    // A non-blank address is parsed with isSearchOnCode set, so its region falls
                    // back to Current.DbRegionCode before the numeric and current-code steps. A
                    // blank address gives an Address carrying only the uppercased city and the
                    // region with Current.RegionCode, queried twice for its Id and Name. Single
                    // throws if that region, or the region by Region_Id, is absent.
                    if (!String.IsNullOrWhiteSpace(address))
                    {
                        person.Address = GetAddressbyString(address, true, Current.RegionCode, addLog);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    else
                    {
                        person.Address = new Address("", "", "", "", city.ToUpper(), "", "", "", "", "", "", _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Id, _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Name);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    // countryCode is still 0 here, so citizenship is the Country with code 643;
                    // Single throws if there is none.
                    if (countryCode == 0) countryCode = 643;
                    ((PhysicalPerson)person).Citizenship = _unitOfWork.DbSet<Country>().Single(x => x.CountryCode == countryCode);
                    person.Inspectorate_Id = inspectorateId;
                    person.CreatedInspectorate_Id = inspectorateId;
                    person.IsActive = true;
                    // countNewPerson is an instance field shared by both Create methods and never
                    // reset. The number is the next free number in this workplace's range plus the
                    // count of persons this instance has already created.
                    person.Number = GetPersonNumber(listPerson) + countNewPerson;
                    person.Version = 1;
                    person.Note = note;
                    // The counter grows after the number is taken, so the first new person on an
                    // instance gets offset 0.
                    countNewPerson++;
                }
                else//юр лицо
                {
                    // Number and counter are handled as in the physical branch. KPP is NO, OGRN
                    // falls back to NO when blank, and the name keeps its quotes but has double
                    // spaces collapsed and is uppercased.
                    person = new JuridicalPersonDAO(_unitOfWork).Create();
                    person.Number = GetPersonNumber(listPerson) + countNewPerson;
                    countNewPerson++;
                    person.Version = 1;
                    if (!String.IsNullOrWhiteSpace(address))
                    {
                        person.Address = GetAddressbyString(address, true, Current.RegionCode, addLog);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    else
                    {
                        person.Address = new Address("", "", "", "", city.ToUpper(), "", "", "", "", "", "", _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Id, _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Name);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    person.Inspectorate_Id = inspectorateId;
                    person.CreatedInspectorate_Id = inspectorateId;
                    person.IsActive = true;
                    ((JuridicalPerson)person).JuridicalPersonType = _unitOfWork.DbSet<JuridicalPersonType>().Single(x => x.Id == JuridicalPersonTypeConsts.JuridicalPerson);
                    ((JuridicalPerson)person).Kpp = NO;
                    if (!String.IsNullOrWhiteSpace(ogrn)) ((JuridicalPerson)person).Ogrn = ogrn;
                    else ((JuridicalPerson)person).Ogrn = NO;
                    if (!String.IsNullOrWhiteSpace(inn)) person.Inn = inn;
                    ((JuridicalPerson)person).Name = !String.IsNullOrEmpty(name.Replace("  ", " ")) ? name.Replace("  ", " ").ToUpper() : NO;
                    ((JuridicalPerson)person).ActivityType = _unitOfWork.DbSet<ActivityType>().Single(x => x.Id == ActivityTypeConsts.OtherOrganization);

                    person.Note = note;


                }
                // Appending the new person lets later calls with the same list match it by name
                // instead of creating another, and lets GetPersonNumber see its number.
                listPerson.Add(person);
            }

            // The result is never null: it is either a matched list element, which the type checks
            // keep non-null, or the new person.
            return person;
        }
        /// <summary>
        /// Создать лицо Мурманск
        /// </summary>
        /// <param name="name">Наименование</param>
        /// <param name="ogrn">OGRN</param>
        /// <param name="inn">ИНН</param>
        /// <param name="address">Адрес</param>
        /// <param name="city">Гороод</param>
        /// <param name="note">Примечания</param>
        /// <param name="inspectorateId">ID инспекции</param>
        /// <param name="orgForm">Организационная форма</param>
        /// <param name="addLog">Добавить лог</param>
        /// <param name="listPerson">Список лиц</param>
        /// <returns>Возвращает лицо</returns>        
        public Person CreatePersonMurmansk(string name, string ogrn, string inn, string address, string city, string note, long inspectorateId, string orgForm, AddLog addLog, List<Person> listPerson)
        {
            // Same matching, numbering, address handling and defaults as CreatePerson; only the
            // way the IP type is chosen differs, below.
            Person person = null;
            if (city == null) city = "";
            int?countryCode = 0;
            #region "Поиск совпадения"
            var findPersons = listPerson.Where(x => (x is PhysicalPerson && ((PhysicalPerson)x).FullnameWithActiveType.ToUpper() == name.Trim().ToUpper()) || (x is JuridicalPerson) && x.Fullname.ToUpper() == name.Trim().ToUpper());

            if (findPersons.Count() == 0 && name.Trim().ToUpper().IndexOf("ИП ") == -1)
            {
                findPersons = listPerson.Where(x => (x is PhysicalPerson && ((PhysicalPerson)x).Fullname.ToUpper() == name.Trim().ToUpper()) || (x is JuridicalPerson) && x.Fullname.ToUpper() == name.Trim().ToUpper());

            }

            if (findPersons.Count() > 1)
            {
                int max = findPersons.Max(x => x.Version).Value;
                person = findPersons.First(x => x.Version == max);
            }
            else if (findPersons.Count() == 1)
            {
                person = findPersons.First();
            }
            #endregion


            //Ищем физика
            if (person == null)
            {
                //физическое лицо

                if (name.Trim().ToUpper().IndexOf("ИП ") == 0 || name.Trim().Replace("  ", " ").Split(' ').Count() == 3 && name.IndexOf('"') == -1)
                {
                    string fullName = name.ToUpper();

                    bool isIP = false;

                    // The IP type comes from orgForm, trimmed and uppercased and compared to "ИП",
                    // and not from the name. "ИП A B C" with another orgForm becomes a
                    // PrivatePerson, and a three-word name with orgForm "ИП" becomes IP with its
                    // Name set. A null orgForm throws.
                    if (orgForm.ToUpper().Trim() == "ИП") isIP = true;

                    // The name is trimmed before the three-character prefix is cut, then trimmed
                    // again, so "  ИП A B C" leaves "A B C".
                    if (name.Trim().ToUpper().IndexOf("ИП ") == 0) name = name.Trim().Substring(3).Trim();


                    string[] fios = name.Replace("  ", " ").Split(' ');

                    person = new PhysicalPersonDAO(_unitOfWork).Create();

                    ((PhysicalPerson)person).Surname = !String.IsNullOrEmpty(fios[0]) && !String.IsNullOrWhiteSpace(fios[0]) ? fios[0].ToUpper() : NO;

                    for (int i = 2; i < fios.Count(); i++)
                    {
                        ((PhysicalPerson)person).Middlename = (((PhysicalPerson)person).Middlename + " " + fios[i].ToUpper()).Trim();
                    }

                    ((PhysicalPerson)person).Firstname = fios.Count() > 1 && !String.IsNullOrWhiteSpace(fios[1]) ? fios[1].ToUpper() : NO;

                    ((PhysicalPerson)person).ActivityType = _unitOfWork.DbSet<ActivityType>().Single(x => x.Id == ActivityTypeConsts.OtherOrganization);
                    ((PhysicalPerson)person).BirthDate = DateHelper.GtnBeginDate;
                    ((PhysicalPerson)person).Birthplace = NO;
                    ((PhysicalPerson)person).Sex = true;
                    if (!string.IsNullOrWhiteSpace(inn)) person.Inn = inn;

                    if (isIP)
                    {
                        ((PhysicalPerson)person).PhysicalPersonType = _unitOfWork.DbSet<PhysicalPersonType>().Single(x => x.Id == PhysicalPersonTypeConsts.IP);
                        ((PhysicalPerson)person).Name = fullName;
                    }
                    else
                    {
                        ((PhysicalPerson)person).PhysicalPersonType = _unitOfWork.DbSet<PhysicalPersonType>().Single(x => x.Id == PhysicalPersonTypeConsts.PrivatePerson);
                    }
                    // A blank address uses the city and the Current.RegionCode region, as in
                    // CreatePerson.
                    if (!String.IsNullOrWhiteSpace(address))
                    {
                        person.Address = GetAddressbyString(address, true, Current.RegionCode, addLog);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    else
                    {
                        person.Address = new Address("", "", "", "", city.ToUpper(), "", "", "", "", "", "", _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Id, _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Name);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    if (countryCode == 0) countryCode = 643;
                    ((PhysicalPerson)person).Citizenship = _unitOfWork.DbSet<Country>().Single(x => x.CountryCode == countryCode);
                    person.Inspectorate_Id = inspectorateId;
                    person.CreatedInspectorate_Id = inspectorateId;
                    person.IsActive = true;
                    // Shares countNewPerson with CreatePerson, so mixing both methods on one
                    // instance advances a single offset.
                    person.Number = GetPersonNumber(listPerson) + countNewPerson;
                    person.Version = 1;
                    person.Note = note;
                    countNewPerson++;
                }
                else//юр лицо
                {
                    person = new JuridicalPersonDAO(_unitOfWork).Create();
                    person.Number = GetPersonNumber(listPerson) + countNewPerson;
                    countNewPerson++;
                    person.Version = 1;
                    if (!String.IsNullOrWhiteSpace(address))
                    {
                        person.Address = GetAddressbyString(address, true, Current.RegionCode, addLog);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    else
                    {
                        person.Address = new Address("", "", "", "", city.ToUpper(), "", "", "", "", "", "", _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Id, _unitOfWork.DbSet<Region>().Single(x => x.Code == Current.RegionCode).Name);
                        person.Region = _unitOfWork.DbSet<Region>().Single(x => x.Id == person.Region_Id);
                    }
                    person.Inspectorate_Id = inspectorateId;
                    person.CreatedInspectorate_Id = inspectorateId;
                    person.IsActive = true;
                    ((JuridicalPerson)person).JuridicalPersonType = _unitOfWork.DbSet<JuridicalPersonType>().Single(x => x.Id == JuridicalPersonTypeConsts.JuridicalPerson);
                    ((JuridicalPerson)person).Kpp = NO;
                    if (!String.IsNullOrWhiteSpace(ogrn)) ((JuridicalPerson)person).Ogrn = ogrn;
                    else ((JuridicalPerson)person).Ogrn = NO;
                    if (!String.IsNullOrWhiteSpace(inn)) person.Inn = inn;
                    ((JuridicalPerson)person).Name = !String.IsNullOrEmpty(name.Replace("  ", " ")) ? name.Replace("  ", " ").ToUpper() : NO;
                    ((JuridicalPerson)person).ActivityType = _unitOfWork.DbSet<ActivityType>().Single(x => x.Id == ActivityTypeConsts.OtherOrganization);
                    person.Note = note;


                }
                // Appended so later calls on the same list find this person by name.
                listPerson.Add(person);
            }

            return person;
        }
        /// <summary>
        /// Получить номер лица
        /// </summary>
        /// <param name="listPerson">Список лиц</param>
        /// <returns>Возвращает номер лица</returns>
        public long GetPersonNumber(List<Person> listPerson)
        {
            // Numbers for the current region, inspectorate and workplace lie in [fromNumber,
            // toNumber), where toNumber is the first number for the next workplace code. The byte
            // cast turns workplace 255 plus one into 0.
            long fromNumber = DomainObject.GetNumber(Current.RegionCode, Current.InspectorateCode, Current.WorkplaceCode, 1);
            long toNumber = DomainObject.GetNumber(Current.RegionCode, Current.InspectorateCode, (byte)(Current.WorkplaceCode + 1), 1);
            // Only persons of Current.Inspectorate_Id count, not the inspectorate passed to the
            // Create methods. Max over nullable numbers yields null for an empty selection instead
            // of throwing.
            var result = listPerson.Where(p => p.Inspectorate_Id == Current.Inspectorate_Id && p.Number >= fromNumber && p.Number < toNumber).Select(p => p.Number).Max();
            // An empty range therefore starts at fromNumber itself, while a range whose highest
            // number is fromNumber+4 yields fromNumber+5.
            if (result == null)
            {
                //Если список пустой или в выборанном диапазоне нет записей возвращаем то, что начально у них установлено
                return DomainObject.GetNumber(Current.RegionCode, Current.InspectorateCode, Current.WorkplaceCode, 1);
            }
            return (long)result + 1;
        }
        /// <summary>
        /// Получить спец. документ из локального
        /// </summary>
        /// <param name="serie">Серия</param>
        /// <param name="number">Номер</param>
        /// <param name="type">Тип</param>
        /// <param name="listSpecialDocument">Список спец. документов</param>
        /// <param name="inspectorate_Id">ID инспекции</param>
        /// <returns>Возвращает спец. документ</returns>
        public SpecialDocument GetFromLocal(string serie, int number, long type, List<SpecialDocument> listSpecialDocument, long inspectorate_Id)
        {
            // Returns the first list document with this number whose block has this series and
            // subtype id and which has at least one state recorded by an inspector of the given
            // inspectorate, or null. Block, state and inspector must be loaded, because a null in
            // that chain throws.
            return listSpecialDocument.FirstOrDefault(x => x.Number == number && x.SpecialDocumentBlock.Serie == serie && x.SpecialDocumentBlock.Subtype_Id == type && x.SpecialDocumentState.Any(e => e.Inspector.Inspectorate_Id == inspectorate_Id));
        }
        /// <summary>
        /// Добавить спец. документ
        /// </summary>
        /// <param name="begin">Начало</param>
        /// <param name="end">Конец</param>
        /// <param name="block">Блок</param>
        /// <param name="operationDate">Дата операции</param>
        /// <param name="listSpecialDocument">Список спец. документов</param>
        /// <param name="specialDocumentStateTypeReceipt">Приход спец. документов</param>
        /// <param name="inspector">Инспектор</param>
        private void AddSpecialDocument(int begin, int end, SpecialDocumentBlock block, DateTime operationDate, List<SpecialDocument> listSpecialDocument, SpecialDocumentStateType specialDocumentStateTypeReceipt, Inspector inspector)
        {
            // Creates one document per number from begin to end inclusive, and none when begin
            // exceeds end. Each gets a new state collection holding one receipt state dated
            // operationDate. Adding it both to block.SpecialDocument and to listSpecialDocument
            // lets GetFromLocal find it on later calls.
            for (int i = begin; i <= end; i++)
            {
                SpecialDocument specialDocument = new SpecialDocument(i, "", block.Id, true, block);

                SpecialDocumentState specialDocumentState = new SpecialDocumentState(operationDate, 2L, null, specialDocumentStateTypeReceipt, inspector);
                specialDocument.SpecialDocumentState = new System.Collections.ObjectModel.Collection<SpecialDocumentState>();
                specialDocument.SpecialDocumentState.Add(specialDocumentState);
                block.SpecialDocument.Add(specialDocument);
                listSpecialDocument.Add(specialDocument);
            }

        }
        /// <summary>
        /// Получить спец. документ для операции
        /// </summary>
        /// <param name="addLog">Добавить лог</param>
        /// <param name="serie">Серия</param>
        /// <param name="number">Номер</param>
        /// <param name="type">Тип</param>
        /// <param name="newType">Новый тип</param>
        /// <param name="date">Дата</param>
        /// <param name="oldDocument">Документ</param>
        /// <param name="gosnum">Госномер</param>
        /// <param name="operations">Операции</param>
        /// <param name="listSpecialDocument">Список спец. документов</param>
        /// <param name="listOperationSpecialDocument">Список спец. документов для операции</param>
        /// <param name="inspectorateReceiptInvoiceWaybill">Приходная накладная инспекции</param>
        /// <param name="regionReceiptInvoiceWaybill">Приходная накладная области</param>
        /// <param name="inspector">Инспектор</param>
        /// <param name="gaveSpecialDocumentStateType">Получение спец. документов</param>
        /// <param name="receiptSpecialDocumentStateType">Приход спец. документов</param>
        /// <returns>Возвращает спец. документ</returns>
        private SpecialDocument GetSpecialDocumentForOperation(AddLog addLog, string serie, int number, long type, long newType, DateTime date, SpecialDocument oldDocument, string gosnum, List<Operation> operations, List<SpecialDocument> listSpecialDocument, List<OperationSpecialDocument> listOperationSpecialDocument, InspectorateReceiptInvoiceWaybill inspectorateReceiptInvoiceWaybill, RegionReceiptInvoiceWaybill regionReceiptInvoiceWaybill, Inspector inspector, SpecialDocumentStateType gaveSpecialDocumentStateType, SpecialDocumentStateType receiptSpecialDocumentStateType)
        {
            try
            {
                // Looks up by newType as the subtype and by the current inspectorate.
                SpecialDocument specialDocument = GetFromLocal(serie, number, newType, listSpecialDocument, Current.Inspectorate_Id);

                // A document already linked in listOperationSpecialDocument by number, series and
                // subtype is treated as not found. The steps below then either return null or
                // create another one-number block with the same number and series.
                if (specialDocument != null && listOperationSpecialDocument.FirstOrDefault(x => x.SpecialDocument != null && x.SpecialDocument.SpecialDocumentBlock != null && x.SpecialDocument.Number == specialDocument.Number && x.SpecialDocument.SpecialDocumentBlock.Serie == specialDocument.SpecialDocumentBlock.Serie && x.SpecialDocument.SpecialDocumentBlock.Subtype_Id == specialDocument.SpecialDocumentBlock.Subtype_Id) != null)
                {
                    specialDocument = null;
                }

                if (specialDocument == null)
                {
                    // If any operation already carries a document with this number, series and
                    // newType, null is returned and nothing is created; a null operations list
                    // skips this check. Each link's SpecialDocument and block must be non-null
                    // here, or the failure is wrapped below.
                    if (operations != null && operations.Where(x => x.OperationSpecialDocument.FirstOrDefault(e => e.SpecialDocument.Number == number && e.SpecialDocument.SpecialDocumentBlock.Serie == serie && e.SpecialDocument.SpecialDocumentBlock.Subtype_Id == newType) != null).Count() > 0)
                    {
                        return specialDocument;
                    }

                    // Otherwise a block covering only this number is built, registered on the
                    // inspectorate and region receipt waybills, and filled by AddSpecialDocument
                    // with a receipt state. It then gets a second state (4L) through
                    // SpecialDocumentDAO, both dated date.
                    InspectorateSpecialDocumentBlock inspektorateSpecialDocumentBlock = new InspectorateSpecialDocumentBlock();
                    inspektorateSpecialDocumentBlock.StartNumber = number;
                    inspektorateSpecialDocumentBlock.EndNumber = number;
                    inspektorateSpecialDocumentBlock.InspectorateReceiptInvoiceWaybill = inspectorateReceiptInvoiceWaybill;

                    SpecialDocumentBlock block = new SpecialDocumentBlock { IsCreatedInInspectorate = true, Price = 0, StartNumber = number, EndNumber = number, Serie = serie };
                    block.InspectorateSpecialDocumentBlock.Add(inspektorateSpecialDocumentBlock);
                    // GetById must find newType, since a null subtype throws on the next line.
                    block.Subtype = new SubtypeDAO(_unitOfWork).GetById(newType);
                    block.Subtype_Id = block.Subtype.Id;
                    regionReceiptInvoiceWaybill.SpecialDocumentBlock.Add(block);
                    AddSpecialDocument(number, number, block, date, listSpecialDocument, receiptSpecialDocumentStateType, inspector);
                    // Single relies on the block being new, so AddSpecialDocument has put exactly
                    // one document in it.
                    specialDocument = block.SpecialDocument.Single();
                    new SpecialDocumentDAO(_unitOfWork).AddSpecialDocumentState(specialDocument, 4L, date, inspector, gaveSpecialDocumentStateType);
                    return specialDocument;
                }

                else
                {
                    // A found document with the same Id as oldDocument yields null rather than the
                    // document.
                    if (oldDocument != null && oldDocument.Id == specialDocument.Id)
                    {
                        return null;
                    }

                    // A found document whose current state type id is 2L is logged with its
                    // subtype, series, number and gosnum, then gets the 4L state. A document in
                    // any other state is returned as is.
                    if (specialDocument.CurrentState.SpecialDocumentStateType_Id == 2L)
                    {
                        addLog(String.Format("Спецпродукция {0} {1} {2} в программе Гостехнадзор 3.0 не помечена как выданная. {3}", specialDocument.SpecialDocumentBlock.Subtype.Name, specialDocument.SpecialDocumentBlock.Serie, specialDocument.Number, gosnum));
                        new SpecialDocumentDAO(_unitOfWork).AddSpecialDocumentState(specialDocument, 4L, date, inspector, gaveSpecialDocumentStateType);
                    }

                    return specialDocument;
                }

            }
            catch (Exception ex)
            {
                // Every failure in lookup or creation is rethrown as ApplicationException carrying
                // the gosnum and only the original message.
                throw new ApplicationException(String.Format("Критеская ошибка в подборе спецпродукции.Госномер {0}. {1}", gosnum, ex.Message));
            }
        }




        /// <summary>
        /// Количество новых лиц
        /// </summary>
        int countNewPerson;
        /// <summary>
        /// Удалить все такси
        /// </summary>
        /// <param name="inspectorate_Id">ID инспекции</param>
        /// <returns>Возвращает количество удалённых такси</returns>
        public int DeleteAllTaxi(long inspectorate_Id)
        {
            // Works in its own units of work, not _unitOfWork, and deletes in three passes: taxis
            // with their persons, then inspectorate receipt waybills, then region receipt
            // waybills.
            int countDeletedTaxi = 0;
            using (var unitOfWork = new UnitOfWork(false))
            {
                // Selects taxis linked to any special document whose block series equals _serie,
                // eagerly loading the person and the block chain. The query runs when the foreach
                // below enumerates it.
                var taxis = unitOfWork.DbSet<IS.GTNExpert.Core.Data.Taxi>().Include(x => x.Person).Include(x => x.OperationSpecialDocument.Select(e => e.SpecialDocument.SpecialDocumentBlock.InspectorateSpecialDocumentBlock)).Where(x => x.OperationSpecialDocument.Any(e => e.SpecialDocument.SpecialDocumentBlock.Serie == _serie));

                // Both waybill lists are materialised with ToList before any deletion. Each needs
                // a block of the taxi-resolution type and a block with series _serie, not
                // necessarily the same block.
                var regionRegions = unitOfWork.DbSet<RegionReceiptInvoiceWaybill>().Where(x => x.SpecialDocumentBlock.Any(e => e.Subtype.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TaxiResolution) && x.SpecialDocumentBlock.Any(e => e.Serie == _serie)).ToList();
                var inspectorateReceiptInvoiceWaybill = unitOfWork.DbSet<InspectorateReceiptInvoiceWaybill>().Where(x => x.InspectorateSpecialDocumentBlock.Any(e => e.SpecialDocumentBlock.Subtype.SpecialDocumentType_Id == PlatformSpecialDocumentTypeConsts.TaxiResolution) && x.InspectorateSpecialDocumentBlock.Any(e => e.SpecialDocumentBlock.Serie == _serie)).ToList();

                foreach (var taxi in taxis)
                {
                    // The person id is read outside the try, so a taxi without a loaded person
                    // ends the whole method with an exception.
                    var idPerson = taxi.Person.Id;
                    try
                    {
                        // Each taxi is deleted and committed in its own unit of work before its
                        // person is deleted in a nested one; any failure in either is swallowed
                        // and the loop continues. The count rises as soon as the taxi commit
                        // returns, so it includes taxis whose person could not be deleted.
                        using (UnitOfWork unitOfWorkTaxi = new UnitOfWork(false))
                        {
                            new TaxiDAO(unitOfWorkTaxi).DeleteAndCommit(taxi);
                            countDeletedTaxi++;
                            using (UnitOfWork unitOfWorkPerson = new UnitOfWork(false))
                            {
                                PersonDAO pDAO = new PersonDAO(unitOfWorkPerson);

                                var o = unitOfWorkPerson.DbSet<Operation>().Where(x => x.Person_Id == idPerson).ToList();
                                pDAO.DeleteAndCommit(pDAO.GetById(idPerson));
                            }
                        }
                    }
                    catch
                    {

                    }
                }


                foreach (var receiptInvoiceWaybil in inspectorateReceiptInvoiceWaybill)
                {
                    try
                    {

                        using (UnitOfWork unitOfWork1 = new UnitOfWork(false))
                        {
                            // Inspectorate blocks are deleted before their waybill, each committed
                            // separately. A failure skips the remaining blocks and that waybill
                            // and moves on to the next waybill.
                            foreach (var inspektorateBlock in receiptInvoiceWaybil.InspectorateSpecialDocumentBlock)
                            {
                                new InspectorateSpecialDocumentBlockDAO(unitOfWork1).DeleteAndCommit(inspektorateBlock);
                            }
                            new InspectorateReceiptInvoiceWayBillDAO(unitOfWork1).DeleteAndCommit(receiptInvoiceWaybil);
                        }

                    }
                    catch { }
                }
                foreach (var regionReceiptInvoiceWaybill in regionRegions)
                {
                    try
                    {
                        using (UnitOfWork unitOfWork1 = new UnitOfWork(false))
                        {
                            // Region waybills are deleted last, one per unit of work, with
                            // failures swallowed.
                            new RegionReceiptInvoiceWaybillDAO(unitOfWork1).DeleteAndCommit(regionReceiptInvoiceWaybill);

                        }
                    }
                    catch { }
                }
            }


            // The result counts deleted taxis only; persons and waybills removed are not counted.
            return countDeletedTaxi;
        }

    }
}
