/*
 * Wraps a country-code update request: SetParameter packs the code string into the request
 * parameters, and Parse returns the base parse result without touching local data, so callers
 * learn only success or failure from the code.
 */
using LitJson;
using Wizard;

namespace Wizard
{
    public class CountryCodeSetTask : BaseTask
    {
        //string country_code                   国コード

        public CountryCodeSetTask()
        {
            type = ApiType.Type.CountryCodeSet;
        }

        /// <summary>
        /// Each call builds a new parameter object and replaces Params, so only the latest code is
        /// kept.
        /// </summary>
        public void SetParameter(string country_code)
        {
            var p = new CountryCodeSetTaskParam();
            p.country_code = country_code;
            Params = p;
        }

        public class CountryCodeSetTaskParam : BaseParam
        {
            public string country_code;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            return ret;
        }
    }
}
