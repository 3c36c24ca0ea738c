/*
 * Sends the player's chosen camp for the cheer activity. SetParameter wraps the camp id in a
 * request parameter object and assigns it to Params, and Parse only returns the base result
 * without reading anything more from the response.
 */
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Task;
using cn = ConvertNumber;
using me = MasterExtensions;

namespace Wizard
{
    public class ActivityCheerSelectCampTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ActivityCheerSelectCamp;

        public override string Url
        {
            get
            {
                return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[apiType]);
            }
        }

        /// <summary>
        /// Call this before the request is sent; the value goes out as my_camp.
        /// </summary>
        public void SetParameter(int camp)
        {
            var param = new ActivityCheerSelectCampTaskParam();
            param.my_camp = camp;

            Params = param;
        }

        protected override int Parse()
        {
            int rv = base.Parse();
            return rv;
        }

        public class ActivityCheerSelectCampTaskParam : BaseParam
        {
            public int my_camp;
        }
    }
}
