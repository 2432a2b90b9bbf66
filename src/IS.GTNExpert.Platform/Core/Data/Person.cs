/*
 * Data shared by physical and juridical persons: number, activity flag, tax number, names, address
 * and inspectorate, with Fullname defined by each subtype. The Address setter copies the address's
 * region into Region_Id, which keeps the person's region in step with the address. Address and
 * Region are plain holders for that data.
 */
namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>
    /// Лицо (физическое или юридическое)
    /// </summary>
    public abstract class Person : DomainObject
    {
        /// <summary>
        /// A new person starts with an empty address rather than null. Any value assigned later
        /// must not be null, because the setter reads its Region_Id.
        /// </summary>
        private Address _address = new Address();

        /// <summary>
        /// AbstractOperationDAO.Save looks persons up by this number together with IsActive.
        /// </summary>
        public long? Number { get; set; }
        public int? Version { get; set; }
        public bool IsActive { get; set; }
        public string Inn { get; set; }
        public string Note { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Адрес; задаёт и область лица
        /// </summary>
        public Address Address
        {
            get { return _address; }
            set
            {
                _address = value;
                // For example, an address with Region_Id 5 sets Region_Id to 5, and an address
                // without a region clears it. Later changes to address.Region_Id, or direct writes
                // to Region_Id, do not update the other value.
                Region_Id = value.Region_Id;
            }
        }
        public long? Region_Id { get; set; }
        public virtual Region Region { get; set; }
        public long Inspectorate_Id { get; set; }
        public long CreatedInspectorate_Id { get; set; }
        /// <summary>
        /// Полное наименование
        /// </summary>
        public abstract string Fullname { get; }
    }

    /// <summary>
    /// Адрес
    /// </summary>
    public class Address
    {
        public Address()
        { }

        /// <summary>
        /// This constructor takes a non-nullable region_Id, so an address built with it always
        /// carries a region.
        /// </summary>
        public Address(string index, string district, string city, string street, string locality, string microdistrict, string quarter,
            string house, string korpus, string building, string flat, long region_Id, string regionName)
        {
            Index = index;
            District = district;
            City = city;
            Street = street;
            Locality = locality;
            Microdistrict = microdistrict;
            Quarter = quarter;
            House = house;
            Korpus = korpus;
            Building = building;
            Flat = flat;
            Region_Id = region_Id;
            RegionName = regionName;
        }

        public string Index { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string Locality { get; set; }
        public string Microdistrict { get; set; }
        public string Quarter { get; set; }
        public string House { get; set; }
        public string Korpus { get; set; }
        public string Building { get; set; }
        public string Flat { get; set; }
        public long? Region_Id { get; set; }
        public string RegionName { get; set; }
    }

    /// <summary>
    /// Область
    /// </summary>
    public class Region : DomainObject
    {
        public string Name { get; set; }
        public int Code { get; set; }
    }
}
