using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DorteRia.PlayOn.DeepLinkURI;


namespace Dorteria.GDPR
{
    public class LocationData
    {
        public string countryCode;

        public LocationData()
        {
        }
    }
    /// <summary>
    /// Serializable payload for the consent status; field names must match the JSON keys, so
    /// renaming a field breaks deserialization.
    /// </summary>
    [Serializable]
    public class GDPR_Json
    {
        public GDPRStatus gdpr_dorteria;     // Company GDPR Info
        public AgreementStatus gdpr_status;            // 대상자 성인 및 청소년 체크
        public GDPRPolicyType gdpr_policy; // GDPR 타입 ( NonTarget, Normal, Strict)
        public bool is_newmember;     // GDPR New Member Flag
        public COPPACPolicyType coppa_policy;// Coppa 타입 ( NonTarget, Normal, Strict)
        /// <summary>
        /// Expected as yyyy-MM-dd in the normal case and null in the strict case; it is only logged
        /// here, never parsed.
        /// </summary>
        public string coppa_birth;     // Normal Case (BirthDay (yyyy-MM-dd 19900101)), Strict Case(Null)
        public int info_shutdown;            // 1 이면 투명팝업(신규) 닫힌 이력있음 , 2 이면 결과호면에서 닫힌 이력 있음 (정식팝업)

        public void Log()
        {
            // The shared builder is reset before use so text from an earlier caller does not leak
            // into this log.
            GameUtils.tempStringBuilder.Length = 0;
            
            GameUtils.tempStringBuilder.Append("<<< GDPR INFO >>>\n");
            // Throws if gdpr_dorteria is missing from the JSON and left null.
            GameUtils.tempStringBuilder.AppendFormat("Company GDPR Status : {0}\n", gdpr_dorteria.status.ToString());
            GameUtils.tempStringBuilder.AppendFormat("GDPR Status : {0}\n", gdpr_status.ToString());
            GameUtils.tempStringBuilder.AppendFormat("GDPR Policy : {0}\n", gdpr_policy.ToString());
            GameUtils.tempStringBuilder.AppendFormat("Coppa Policy : {0}\n", coppa_policy.ToString());
            GameUtils.tempStringBuilder.AppendFormat("Coppa Birthday : {0}\n", coppa_birth);
            GameUtils.tempStringBuilder.AppendFormat("Coppa infoShutdown : {0}\n", info_shutdown);

            global::UnityEngine.Debug.Log(GameUtils.tempStringBuilder.ToString());
        }
    }

    [Serializable]
    public class GDPRStatus
    {
        /// <summary>
        /// Starts as UNKNOWN until the server fills it in.
        /// </summary>
        public CompanyGDPRPolicyStatus status = CompanyGDPRPolicyStatus.UNKNOWN;
        public string text_1;
        public string text_2;
    }
}
