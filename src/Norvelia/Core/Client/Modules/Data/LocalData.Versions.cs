/*
 * Looks up the versions of local containers by loading each one and reading the version stored in
 * it. Every public method ends in ReadVersion. The short overloads fill in the local user id and
 * the configured application id, and the metadata methods pass an empty user id. The list methods
 * build one ContainerModel per requested name, in request order, and pass the whole list to the
 * handler in one call.
 */
using System;
using System.Collections.Generic;
using Norvelia.Core.Shared.Models.Client;
using static Norvelia.Data;

namespace Norvelia.Core.Client.Modules.Data
{
    /// <summary>
    /// Versions of the local containers: the "_v" stored in each file, or -1 when there is no file.
    /// The arguments and answers match CloudData's, and the handler is called synchronously.
    /// </summary>
    public partial class LocalData
    {
        #region Versions

        public void GetVersion(string container, Action<string, int> responseHandler)
        {
            GetVersion(Utils.LocalUserId, Manager.Settings.ApplicationId, container, responseHandler);
        }

        public void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler)
        {
            // With a null handler the container is not loaded at all.
            if (responseHandler != null)
            {
                responseHandler(container, ReadVersion(userId, applicationId, container));
            }
        }

        public void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            GetVersions(Utils.LocalUserId, Manager.Settings.ApplicationId, containers, responseHandler);
        }

        public void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var versions = new List<ContainerModel>();
            foreach (var item in containers)
            {
                // Duplicate names give duplicate entries, and each one is loaded separately.
                versions.Add(new ContainerModel { Name = item, UserId = userId, Version = ReadVersion(userId, applicationId, item) });
            }

            // Unlike GetVersion, every container is loaded even when the handler is null. An empty
            // list of names gives the handler an empty list.
            if (responseHandler != null)
            {
                responseHandler(versions);
            }
        }

        /// <summary>
        /// Metadata is stored under an empty user id, as LoadMetaContainer reads it.
        /// </summary>
        public void GetMetadataVersion(string container, Action<string, int> responseHandler)
        {
            GetVersion(string.Empty, Manager.Settings.ApplicationId, container, responseHandler);
        }

        /// <summary>
        /// The entries carry UserId "0", the metadata owner in CloudData's lists.
        /// </summary>
        public void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var versions = new List<ContainerModel>();
            foreach (var item in containers)
            {
                versions.Add(new ContainerModel { Name = item, UserId = "0", Version = ReadVersion(string.Empty, Manager.Settings.ApplicationId, item) });
            }

            if (responseHandler != null)
            {
                responseHandler(versions);
            }
        }

        private int ReadVersion(string userId, string applicationId, string container)
        {
            // Stays -1 unless the loader hands back non-null data.
            var version = -1;
            // The lambda writes into the captured local, so the result is only right if
            // LoadContainer calls it before returning. If it calls back later, -1 is returned.
            LoadContainer<Norvelia.Core.Client.Object>(userId, applicationId, container, (name, data) =>
            {
                if (data != null)
                {
                    version = data.Version;
                }
            });
            return version;
        }

        #endregion
    }
}
