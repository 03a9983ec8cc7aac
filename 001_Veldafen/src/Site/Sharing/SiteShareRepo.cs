/*
 * Caches the user's site share invitations and acts on the first one. GetSiteShareInvitations
 * calls the loader only when the cache flag is false. ClearAppMemory empties the list and resets
 * the flag, so the next read reloads. Accepting or denying passes the first cached invitation to
 * the handler and then clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Sites.Sharing;
using Veldafen.Models.Sites.Sharing.HandleSiteShare;
using Veldafen.Site.Sharing.Handler;
using Veldafen.Site.Sharing.Loader;


namespace Veldafen.Site.Sharing
{
    public class SiteShareRepo : ISiteShareRepo
    {
        #region --------------- private variables -------------

        private readonly ISiteShareLoader _siteShareLoader;

        private readonly ISiteShareInvitationHandler _siteShareInvitationHandler;

        private List<SiteShareInvitation> _siteShareInvitations;

        /// <summary>
        /// When false, _siteShareInvitations is an empty placeholder, not loaded data.
        /// </summary>
        private bool _latestSiteShareIsInAppMemory;

        #endregion
        
        #region ----------------------- constructors -------------------------

        public SiteShareRepo(ISiteShareLoader siteShareLoader, ISiteShareInvitationHandler siteShareInvitationHandler)
        {
            _siteShareLoader = siteShareLoader;
            _siteShareInvitationHandler = siteShareInvitationHandler;

            // The flag starts false so that the first GetSiteShareInvitations call goes to the
            // loader.
            ClearAppMemory();
        }

        #endregion

        #region -------------------------- public methods -------------------
        public async Task<List<SiteShareInvitation>> GetSiteShareInvitations()
        {
            if ( !_latestSiteShareIsInAppMemory )
            {
                _siteShareInvitations = await _siteShareLoader.Execute();
                _latestSiteShareIsInAppMemory = true;
            }

            return _siteShareInvitations;
        }


        public void ClearAppMemory()
        {
            _siteShareInvitations = new List<SiteShareInvitation>();
            _latestSiteShareIsInAppMemory = false;
        }


        public async Task AcceptFirstSiteShareInvitation()
        {
            await HandleFirstSiteShareInvitation(InvitationActionType.Accept);
        }


        public async Task DenyFirstSiteShareInvitation()
        {
            await HandleFirstSiteShareInvitation(InvitationActionType.Deny);
        }

        #endregion

        #region -------------------------- private methods ------------------

        private async Task HandleFirstSiteShareInvitation(InvitationActionType action)
        {
            var invitations = await GetSiteShareInvitations();
            // At least one invitation is required. An empty list makes invitations[0] throw, and
            // then, as when the handler throws, the cache is not cleared.
            await _siteShareInvitationHandler.Execute(invitations[0], action);
            // The next read fetches a fresh list from the loader instead of the cached one.
            ClearAppMemory();
        }

        #endregion
    }
}
