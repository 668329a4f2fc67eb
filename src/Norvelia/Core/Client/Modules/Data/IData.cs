/*
 * Contract for a data module that reads versions of named containers and loads, saves and deletes
 * their contents. Every call hands its result to a callback instead of returning it, so callers
 * must continue inside that handler. Overloads taking userId and applicationId name both
 * explicitly, and the Meta methods cover metadata containers separately from regular ones.
 */
using System;
using System.Collections.Generic;

using Norvelia.Core.Shared.Models.Client;

namespace Norvelia.Core.Client.Modules.Data
{
    public interface IData : IModule
    {
        Norvelia.Data.DataTypes Type { get; }

        void GetVersion(string container, Action<string, int> responseHandler);

        void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler);

        void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler);

        void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler);

        void GetMetadataVersion(string container, Action<string, int> responseHandler);

        void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler);

        /// <summary>
        /// The where T : class constraint requires T to be a reference type, and the loaded object
        /// arrives typed as T.
        /// </summary>
        void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class;

        void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class;

        void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class;

        void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class;

        void DeleteContainer(string container, Action<string, bool> responseHandler);
    }
}
