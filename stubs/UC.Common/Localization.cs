// Stand-in for the host framework's phone number areas; parsing is handed on to libphonenumber.
using PhoneNumbers;

namespace UC.Common.Localization
{
    public class Country
    {
        public Country(int phoneCode)
        {
            PhoneCode = phoneCode;
        }

        public int PhoneCode { get; }
    }

    public class Area
    {
        public static readonly Area UnknownArea = new Area(null);

        public Area(Country country)
        {
            Country = country;
        }

        public Country Country { get; }
    }

    public class AreaNumber
    {
        public AreaNumber(Area area)
        {
            Area = area;
        }

        public Area Area { get; }
    }

    public class AreaProvider
    {
        public static AreaProvider Default { get; } = new AreaProvider();

        /// <summary>
        /// A number without its country code is read in the default area's country.
        /// </summary>
        public AreaNumber CreateNumber(string number, Area defaultArea)
        {
            var util = PhoneNumberUtil.GetInstance();
            var region = defaultArea.Country == null ? null : util.GetRegionCodeForCountryCode(defaultArea.Country.PhoneCode);
            return new AreaNumber(new Area(new Country(util.Parse(number, region).CountryCode)));
        }
    }
}
