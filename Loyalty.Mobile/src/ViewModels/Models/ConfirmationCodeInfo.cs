/*
 * Carries the settings for a confirmation-code step: code lifetime, allowed verification tries,
 * target phone number, the remote service to call, and whether the account is a demo.
 */
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.ViewModels.Models
{
    public class ConfirmationCodeInfo
    {
        public int LifeTime
        {
            get;set;
        }

        public int TryCountVerification
        {
            get;set;
        }
        public string PhoneNumber
        {
            get;set;
        }
        public IRemoteDataService RemoteDataService
        {
            get;set;   
        }

        public ConfirmationCodeInfo() { }
        public bool IsDemo { get;set; }
    }
}
