/*
 * Redeems a typed coupon code in two server round trips. The OK click strips dashes from the field
 * and sends the code for verification. The token from that response is then sent with the stored
 * code in a reward request, and the reward response updates the player's info and shows a message.
 * _couponCode carries the stripped code between the two requests. Opening, closing and a finished
 * reward each clear it and the input field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;


namespace MELNERIO
{
    public class CouponInputPopup : PopupBase
    {
        private enum Parts
        {
            NumberInput = 1,
            OKButton = 2,
        }

        private UIInput _couponCodeInput;
        private UIButton _okBtn;

        private bool _isOKBtnActive;
        private string _couponCode = string.Empty;

        public CouponInputPopup() : base() { }
        protected override void OnInitialize()
        {
            // Children are looked up by the Parts values, so the NumberInput and OKButton keys
            // must exist in the returned dictionary.
            Dictionary<int, GameObject> childList =  UI.GetUIChildList<GameObject>(gameObject);
            _couponCodeInput = childList[(int)Parts.NumberInput].GetComponent<UIInput>();
            _okBtn = childList[(int)Parts.OKButton].GetComponent<UIButton>();
            
            EventDelegate.Add(_okBtn.onClick, InputOKClick);
        }
        public override void OpenPopup(bool isIndependent)
        {
            base.OpenPopup(isIndependent);

            _couponCode = string.Empty;
            _couponCodeInput.value = _couponCode;
        }
        public override void ClosePopup()
        {
            base.ClosePopup();

            _couponCode = string.Empty;
            _couponCodeInput.value = _couponCode;
        }

        private void InputOKClick()
        {
            HTTPRequest req = new HTTPRequest("verifyCouponCode");
            req.EncodeStr("GameName", "MELNERIO");
            // Dashes are removed before sending, so "AB-CD" goes out as "ABCD". The stripped value
            // is kept for the reward request.
            _couponCode = _couponCodeInput.value.Replace("-", string.Empty);
            req.EncodeStr("CouponCode", _couponCode);
            NetSingleton<CouponHTTPHandler_Clone>.instance.SendRequest(req, OnCouponTokenReceiveResponse);
        }
        private void OnCouponTokenReceiveResponse(HTTPResponse res, params object[] param)
        {
            string couponToken = res.DecodeStr("CouponToken");
            OnCouponRewardReceiveRequest(couponToken);
        }
        private void OnCouponRewardReceiveRequest(string couponToken)
        {
            HTTPRequest req = new HTTPRequest("rewardcoupon");
            req.EncodeStr("CouponToken", couponToken);
            // The saved code is sent, not the field's text, so editing the field while the first
            // request is pending does not change what is redeemed.
            req.EncodeStr("CouponCode", _couponCode);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnRewardReceiveResponse);
        }
        private void OnRewardReceiveResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.UpdateForBuyItem(res);
            MessagePopup.OK(_Lang.Str(1983), "확인", null, "OnOKClicked");

            _couponCode = string.Empty;
            _couponCodeInput.value = _couponCode;
        }


        private void Update()
        {
            // Checked every frame, so the button follows the field as the user types. Text of only
            // spaces still counts as non-empty.
            _isOKBtnActive = (!string.IsNullOrEmpty(_couponCodeInput.value)) ? true : false;
            _okBtn.isEnabled = _isOKBtnActive;
            _okBtn.UpdateButtonColor(_isOKBtnActive);
        }
    }
}
