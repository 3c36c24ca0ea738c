/*
 * Sends the player's acceptance of one agreement to the server and, once the server accepts it,
 * records that agreement as agreed in PlayerStaticData. SetParameter must come first: it builds
 * the request body and remembers which agreement was sent, and Parse later uses that to pick the
 * state to update.
 */
using UnityEngine;

namespace Wizard
{
    public class AcceptAgreementTask : BaseTask
    {
        /// <summary>
        /// Each value is also the agreement_type number sent in the request, e.g. PrivacyPolicy
        /// goes out as 2.
        /// </summary>
        public enum Type
        {
            TOS = 1,
            PrivacyPolicy = 2,
            KorAuthority = 3
        }

        /// <summary>
        /// These static ids are shared by every instance and are read when SetParameter runs, so
        /// they must already hold the current ids by then.
        /// </summary>
        public static int _tosId;
        public static int _privacyPolicyId;
        public static int KorAuthorityId;

        Type _agreedType;

        public AcceptAgreementTask() : 
            base()
        {
            this.type = ApiType.Type.AcceptAgreement;
        }

        public void SetParameter(Type agreedType)
        {
            _agreedType = agreedType;
            Param param = new Param();

            param.agreement_type = (int)agreedType;
            // A type outside the three cases leaves agreement_id at its default of 0.
            switch (agreedType)
            {
                case Type.TOS:
                    param.agreement_id = _tosId;
                    break;
                case Type.PrivacyPolicy:
                    param.agreement_id = _privacyPolicyId;
                    break;
                case Type.KorAuthority:
                    param.agreement_id = KorAuthorityId;
                    break;
            }
            this.Params = param;
        }

        protected override int Parse()
        {
            // Any result other than 1 is returned at once and no agreement state changes.
            int gameErrorId = base.Parse();
            if (gameErrorId != 1)
            {
                return gameErrorId;
            }

            // If SetParameter was never called, _agreedType is 0, which matches no case, so
            // nothing is marked.
            switch (_agreedType)
            {
                case Type.TOS:
                    PlayerStaticData._tosAgreementState = PlayerStaticData.AgreementState.Agreed;
                    break;
                case Type.PrivacyPolicy:
                    PlayerStaticData._privacyPolicyAgreementState = PlayerStaticData.AgreementState.Agreed;
                    break;
                case Type.KorAuthority:
                    PlayerStaticData.KorAuthorityAgreementState = PlayerStaticData.AgreementState.Agreed;
                    break;
            }
            return gameErrorId;
        }

        private class Param : BaseParam
        {
            public int agreement_type;
            public int agreement_id;
        }
    }
}
