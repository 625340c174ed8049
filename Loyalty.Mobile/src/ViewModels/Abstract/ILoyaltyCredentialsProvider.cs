/*
 * Combines credential and token provision with URL setting, an OnSet event, a check whether
 * credentials are set, initial update and draft-token retrieval.
 */
using Loyalty.Mobile.Services.Abstract;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ILoyaltyCredentialsProvider : ICredentialsProvider, ITokenProvider
    {
        event EventHandler OnSet;

        void SetUrl(string url);

        Task<bool> GetAreSetAsync();

        Task InitiallyUpdateAsync();

        Task<string> GetDraftTokenAsync();
    }
}
