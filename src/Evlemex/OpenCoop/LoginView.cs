using TMPro;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// The co-op login panel: its buttons go to the login listener, and the custom-ID panel holds
    /// the ID typed for a login with an existing custom ID.
    /// </summary>
    public class LoginView : View, ILoginView
    {
        [SerializeField] private GameObject specificLoginPanel;
        [SerializeField] private TMP_InputField specificIDInputField;

        private ILoginListener loginListener;

        public string SpecificID => specificIDInputField.text;

        [Inject]
        public void Inject(ILoginListener loginListener)
        {
            this.loginListener = loginListener;
        }

        public void ShowSpecificLoginPanel(bool show)
        {
            specificLoginPanel.SetActive(show);
        }

        public void OnAutoLoginButton() { loginListener?.OnAutoLoginClick(); }
        public void OnCreateNewCustomIDAccountButton() { loginListener?.OnCreateNewCustomIDAccountClick(); }
        public void OnShowCustomIDPanelButton() { loginListener?.ShowCustomIDPanelOnClick(); }
        public void OnLoginWithExistCustomIDButton() { loginListener?.OnLoginWithExistCustomIDClick(); }
        public void OnLoginWithSteamAccountButton() { loginListener?.OnLoginWithSteamAccountClick(); }
    }
}
