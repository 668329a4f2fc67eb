/*
 * Routes load, save and delete requests for named data containers to registered data modules, each
 * tagged with a DataTypes value of Local or Cloud. Every public entry first calls
 * Manager.Validate. If that does not return SUCCESS, the caller's callback gets a failure value
 * (default(T), false, -1, or a list of defaults) and no module is touched. Otherwise
 * Utils.GetModules casts the modules registered under the Data category, and each module whose
 * Type matches the requested filter receives the request with the same callback, so that callback
 * can fire once per matching module or not at all. Update and UpdateMetadata chain these calls:
 * they read the cloud version, then local data, and when the cloud is newer they fetch the cloud
 * data and cache it locally. LoadModules builds one fresh module for each DataTypes value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Shared.Utilities;

namespace Norvelia
{
    /// <summary>
    /// Static entry point with no state of its own apart from Utils.LocalUserId.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// The values are powers of two, so a caller can combine them: Local | Cloud has the value
        /// 3 and selects both kinds of module in Load, Save, Delete, LoadCustom and LoadMetadata.
        /// </summary>
        [Flags]
        public enum DataTypes
        {
            Local = 1,
            Cloud = 2
        }

        /// <summary>
        /// Loads from all modules supporting the specified type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="container"></param>
        /// <param name="responseHandler"></param>
        /// <typeparam name="T"></typeparam>
        public static void Load<T>(DataTypes type, string container, Action<string, T> responseHandler) where T : Core.Client.Object
        {
            // All three validation options are passed as Optional here; any result other than
            // SUCCESS ends the call before any module is reached.
            Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

            if (response != Manager.ResponseTypes.SUCCESS)
            {
                // A null handler is tolerated on this failure path; on the success path it is
                // handed unchanged to the modules.
                if (responseHandler != null)
                {
                    // default(T) is null because T is constrained to a reference type, so callers
                    // see failure as a null result alongside the container name.
                    responseHandler(container, default(T));
                }

                return;
            }

            // The module list is fetched again on every call; if it is empty the loop does nothing
            // and the handler is never called.
            List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Data.IData module in modules)
            {
                // Has, from the shared utilities, decides whether the module's Type is covered by
                // the requested flags. With type = Local | Cloud both kinds of module pass; with
                // type = Cloud only cloud modules do.
                if (!type.Has(module.Type))
                {
                    continue;
                }

                // Every matching module receives the same handler, so with both flags set the
                // handler can be called twice, once per module. The order in which the answers
                // arrive depends on the modules.
                module.LoadContainer<T>(container, responseHandler);
            }
        }

        /// <summary>
        /// Saves to all modules that support the DataType
        /// </summary>
        /// <param name="type"></param>
        /// <param name="container"></param>
        /// <param name="data"></param>
        /// <param name="responseHandler"></param>
        /// <typeparam name="T"></typeparam>
        public static void Save<T>(DataTypes type, string container, T data, Action<string, bool> responseHandler) where T : class
        {
            // Same validation gate as Load; on failure the handler reports false for the container
            // and nothing is written.
            Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

            if (response != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null)
                {
                    responseHandler(container, false);
                }

                return;
            }

            List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Data.IData module in modules)
            {
                // Because the filter uses Has, Save with Local | Cloud writes the same object to
                // both stores, and each module reports its own success through the handler.
                if (!type.Has(module.Type))
                {
                    continue;
                }

                // data is passed through unchanged. T only needs to be a class here, unlike Load,
                // which requires Core.Client.Object.
                module.SaveContainer(container, data, responseHandler);
            }
        }

        /// <summary>
        /// Deletes the specified container for all modules that support the DataType
        /// </summary>
        /// <param name="type"></param>
        /// <param name="container"></param>
        /// <param name="responseHandler"></param>
        public static void Delete(DataTypes type, string container, Action<string, bool> responseHandler)
        {
            // Deletion uses the same Optional validation gate; on failure the handler gets false
            // and no store is touched.
            Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

            if (response != Manager.ResponseTypes.SUCCESS)
            {
                if (responseHandler != null)
                {
                    responseHandler(container, false);
                }

                return;
            }

            List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
            foreach (Core.Client.Modules.Data.IData module in modules)
            {
                if (!type.Has(module.Type))
                {
                    continue;
                }

                // Each matching module deletes its own copy and reports separately, so a caller
                // deleting from both stores can get two callbacks, one false and the other true.
                module.DeleteContainer(container, responseHandler);
            }
        }

        /// <summary>
        /// Loads local and cloud data, returning the newest version
        /// </summary>
        /// <param name="container"></param>
        /// <param name="responseHandler"></param>
        /// <typeparam name="T"></typeparam>
        public static void Update<T>(string container, Action<string, T> responseHandler) where T : Core.Client.Object
        {
            // Without a handler there is nowhere to deliver the result, so no version check, load
            // or local save takes place at all.
            if (responseHandler == null)
            {
                return;
            }

            // The steps are strictly nested: the cloud version is read first, then local data is
            // loaded, and only then is cloud data fetched if needed, because each decision depends
            // on the value from the previous callback.
            Utils.GetCloudVersion(container,
                delegate(string cloudContainerVersionName, int cloudContainerVersion)
                {
                    Utils.LoadLocal<T>(container,
                        delegate(string localContainer, T localData)
                        {
                            // Null local data means no local module supplied an object for this
                            // container.
                            if (localData == null)
                            {
                                // A negative cloud version covers the -1 that GetCloudVersion
                                // reports when validation fails, and any negative value a cloud
                                // module reports. With no local copy either, the caller gets null.
                                if (cloudContainerVersion < 0)
                                {
                                    responseHandler(container, default(T));
                                }
                                else
                                {
                                    // The local copy is missing but the cloud reports a version,
                                    // so the full object is fetched from cloud modules only.
                                    Load<T>(DataTypes.Cloud, container,
                                        delegate(string cloudContainer, T cloudData)
                                        {
                                            if (cloudData != null)
                                            {
                                                // The version read in the first step is stamped onto
                                                // the downloaded object before caching, so the next
                                                // Update compares the local copy against the cloud
                                                // version it was taken from.
                                                cloudData.Version = cloudContainerVersion;
                                                // The downloaded object is cached locally, and the
                                                // caller receives it only inside the save callback.
                                                // The save's success flag is not checked, so the
                                                // caller gets the cloud object whether or not the
                                                // local write worked.
                                                Utils.SaveLocal(container, cloudData,
                                                               delegate(string cloudContainerSave, bool success)
                                                               {
                                                                   responseHandler(container, cloudData);
                                                               });
                                            }
                                            else
                                            {
                                                responseHandler(container, default(T));
                                            }
                                        });
                                }
                            }
                            else
                            {
                                // Example: local Version 4 with cloud version 4 returns the local
                                // copy without a download, while local 3 with cloud 5 takes the
                                // else branch and fetches from the cloud. A cloud version of -1 is
                                // lower than any non-negative local version, so in that case the
                                // local copy is returned.
                                if (localData.Version >= cloudContainerVersion)
                                {
                                    responseHandler(container, localData);
                                }
                                else
                                {
                                    Load<T>(DataTypes.Cloud, container,
                                        delegate(string cloudContainer, T cloudData)
                                        {
                                            if (cloudData != null)
                                            {
                                                // Same stamping as the branch above: for local 3 and
                                                // cloud 5, the cached copy is stored with Version 5.
                                                cloudData.Version = cloudContainerVersion;
                                                Utils.SaveLocal(container, cloudData,
                                                               delegate(string cloudContainerSave, bool success)
                                                               {
                                                                   responseHandler(container, cloudData);
                                                               });
                                            }
                                            else
                                            {
                                                // When the cloud fetch yields nothing, the older
                                                // local copy is still returned rather than null,
                                                // with a warning written to the Unity log.
                                                Debug.LogWarningFormat("Local Data returned for container [{0}] but it may be outdated.", container);
                                                responseHandler(container, localData);
                                            }
                                        });
                                }
                            }
                        });
                });
        }

        /// <summary>
        /// Contains generic utilities for interacting with registered data store providers
        /// </summary>
        public static class Utils
        {
            /// <summary>
            /// Static reference for the LocalUser just for passing to containers.
            /// </summary>
            public static string LocalUserId
            {
                get { return _localUserId; }
                set { _localUserId = value; }
            }
            /// <summary>
            /// Static state shared across the process; it holds an empty string until something
            /// assigns LocalUserId.
            /// </summary>
            private static string _localUserId = string.Empty;

            /// <summary>
            /// Loads only from providers supporting local data store
            /// </summary>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            /// <typeparam name="T"></typeparam>
            public static void LoadLocal<T>(string container, Action<string, T> responseHandler) where T : class
            {
                // Same Optional validation gate as the public Load; on failure the handler
                // receives null for the container.
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, default(T));
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    // Unlike the public methods, this filter uses equality rather than Has, so
                    // only modules whose Type is exactly Local are used. A module typed Local |
                    // Cloud would be skipped.
                    if (module.Type != DataTypes.Local)
                    {
                        continue;
                    }

                    // The handler is passed through, so Update's local-load step runs once for
                    // each local module that answers.
                    module.LoadContainer(container, responseHandler);
                }
            }

            /// <summary>
            /// Saves only to local data store providers
            /// </summary>
            /// <param name="container"></param>
            /// <param name="data"></param>
            /// <param name="responseHandler"></param>
            /// <typeparam name="T"></typeparam>
            public static void SaveLocal<T>(string container, T data, Action<string, bool> responseHandler) where T : class
            {
                // Update and UpdateMetadata use this to cache downloaded data; a failed validation
                // reports false, which those callers do not inspect.
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, false);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (module.Type != DataTypes.Local)
                    {
                        continue;
                    }

                    // Only exact Local modules are written, so cloud stores are left unchanged by
                    // this call.
                    module.SaveContainer(container, data, responseHandler);
                }
            }

            /// <summary>
            /// Deletes the container from local data store providers
            /// </summary>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            public static void DeleteLocal(string container, Action<string, bool> responseHandler)
            {
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, false);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (module.Type != DataTypes.Local)
                    {
                        continue;
                    }

                    // Each Local module removes its own copy and reports through the same handler;
                    // cloud copies are left in place.
                    module.DeleteContainer(container, responseHandler);
                }
            }

            /// <summary>
            /// Loads from modules supporting a custom userId and applicationId
            /// </summary>
            /// <param name="type"></param>
            /// <param name="userId"></param>
            /// <param name="applicationId"></param>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            /// <typeparam name="T"></typeparam>
            public static void LoadCustom<T>(DataTypes type, string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class
            {
                // Same gate and Has filter as Load, but T only needs to be a class.
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, default(T));
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (!type.Has(module.Type))
                    {
                        continue;
                    }

                    // The module overload that takes userId and applicationId is used, so the
                    // container is addressed by those two IDs as well as by its name.
                    module.LoadContainer(userId, applicationId, container, responseHandler);
                }
            }

            /// <summary>
            /// Loads the metadata object from modules supporting the DataType
            /// </summary>
            /// <param name="type"></param>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            /// <typeparam name="T"></typeparam>
            public static void LoadMetadata<T>(DataTypes type, string container, Action<string, T> responseHandler) where T : class
            {
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, default(T));
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (!type.Has(module.Type))
                    {
                        continue;
                    }

                    // LoadMetaContainer is called instead of LoadContainer, so this reads the
                    // container's metadata object through the same gate and Has filter.
                    module.LoadMetaContainer(container, responseHandler);
                }
            }

            /// <summary>
            /// Loads local and cloud metadata objects, returning the newest version
            /// </summary>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            /// <typeparam name="T"></typeparam>
            public static void UpdateMetadata<T>(string container, Action<string, T> responseHandler) where T : Core.Client.Object
            {
                // Same early exit as Update: with no handler, nothing is read or cached.
                if (responseHandler == null)
                {
                    return;
                }

                // This path reads the cloud metadata version, whose validation requires only the
                // first option, so it can proceed in states where GetCloudVersion would report -1.
                GetCloudMetadataVersion(container,
                    delegate(string cloudContainerVersionName, int cloudContainerVersion)
                    {
                        // Local metadata is loaded through LoadMetadata with the Local flag, which
                        // filters with Has, whereas Update uses LoadLocal with an exact Type
                        // match.
                        LoadMetadata<T>(DataTypes.Local, container,
                            delegate(string localContainer, T localData)
                            {
                                if (localData == null)
                                {
                                    if (cloudContainerVersion < 0)
                                    {
                                        // From here on, the container name passed along is the one
                                        // echoed by each callback, not the original argument.
                                        responseHandler(localContainer, default(T));
                                    }
                                    else
                                    {
                                        LoadMetadata<T>(DataTypes.Cloud, localContainer,
                                            delegate(string cloudContainer, T cloudData)
                                            {
                                                if (cloudData != null)
                                                {
                                                    cloudData.Version = cloudContainerVersion;
                                                    // The metadata object fetched from the cloud is
                                                    // cached through SaveLocal, the same call Update
                                                    // uses for full data; the save's success flag is
                                                    // again not checked.
                                                    SaveLocal(cloudContainer, cloudData,
                                                              delegate(string cloudContainerSave, bool success)
                                                              {
                                                                  responseHandler(cloudContainer, cloudData);
                                                              });
                                                }
                                                else
                                                {
                                                    responseHandler(cloudContainer, default(T));
                                                }
                                            });
                                    }
                                }
                                else
                                {
                                    // Same comparison as in Update: local 2 against cloud 2
                                    // returns the local copy, while local 1 against cloud 3
                                    // downloads from the cloud.
                                    if (localData.Version >= cloudContainerVersion)
                                    {
                                        responseHandler(localContainer, localData);
                                    }
                                    else
                                    {
                                        LoadMetadata<T>(DataTypes.Cloud, localContainer,
                                            delegate(string cloudContainer, T cloudData)
                                            {
                                                if (cloudData != null)
                                                {
                                                    cloudData.Version = cloudContainerVersion;
                                                    SaveLocal(cloudContainer, cloudData,
                                                              delegate(string cloudContainerSave, bool success)
                                                              {
                                                                  responseHandler(cloudContainer, cloudData);
                                                              });
                                                }
                                                else
                                                {
                                                    // An outdated local copy beats no result: the
                                                    // warning is logged and the local metadata is still
                                                    // delivered.
                                                    Debug.LogWarningFormat("Local Metadata returned for container [{0}] but it may be outdated.", cloudContainer);
                                                    responseHandler(cloudContainer, localData);
                                                }
                                            });
                                    }
                                }
                            });
                    });
            }

            /// <summary>
            /// Gets the highest container version (newest) from the cloud storage container
            /// </summary>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            public static void GetCloudVersion(string container, Action<string, int> responseHandler)
            {
                // Cloud version reads require the first two validation options, which is stricter
                // than the loads. On failure they report -1, which Update treats as meaning no
                // cloud version.
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, -1);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    // Only modules whose Type is exactly Cloud are asked. With none registered the
                    // handler is never called, and Update, which waits on this callback, would
                    // then never respond.
                    if (module.Type != DataTypes.Cloud)
                    {
                        continue;
                    }

                    module.GetVersion(container, responseHandler);
                }
            }

            /// <summary>
            /// Gets the highest container version (newest) from the cloud storage given a list of containers
            /// </summary>
            /// <param name="containers"></param>
            /// <param name="responseHandler"></param>
            public static void GetCloudVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
            {
                // Defaults are built before validation so that failure can still answer with one
                // entry per requested name, each with Version -1 and an empty UserId; for the
                // names "a" and "b" the handler gets two models, both at -1.
                List<ContainerModel> containersDefaults = new List<ContainerModel>();
                foreach (string container in containers)
                {
                    containersDefaults.Add(new ContainerModel { Name = container, UserId = string.Empty, Version = -1 });
                }

                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(containersDefaults);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (module.Type != DataTypes.Cloud)
                    {
                        continue;
                    }

                    // On success the default list is not used, and each cloud module supplies its
                    // own list to the handler.
                    module.GetVersions(containers, responseHandler);
                }
            }

            /// <summary>
            /// Gets the highest metadata container version (newest) from the cloud storage container
            /// </summary>
            /// <param name="container"></param>
            /// <param name="responseHandler"></param>
            public static void GetCloudMetadataVersion(string container, Action<string, int> responseHandler)
            {
                // Only the first validation option is required here, unlike GetCloudVersion, which
                // requires the first two.
                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(container, -1);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (module.Type != DataTypes.Cloud)
                    {
                        continue;
                    }

                    module.GetMetadataVersion(container, responseHandler);
                }
            }

            /// <summary>
            /// Gets the highest metadata container version (newest) from the cloud storage given a list of containers
            /// </summary>
            /// <param name="containers"></param>
            /// <param name="responseHandler"></param>
            public static void GetCloudMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
            {
                List<ContainerModel> containersDefaults = new List<ContainerModel>();
                foreach (string container in containers)
                {
                    // The metadata defaults use UserId "0" rather than an empty string; Version is
                    // -1, as in GetCloudVersions.
                    containersDefaults.Add(new ContainerModel { Name = container, UserId = "0", Version = -1 });
                }

                Manager.ResponseTypes response = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Optional, Manager.ValidationOptions.Optional);

                if (response != Manager.ResponseTypes.SUCCESS)
                {
                    if (responseHandler != null)
                    {
                        responseHandler(containersDefaults);
                    }

                    return;
                }

                List<Core.Client.Modules.Data.IData> modules = Utils.GetModules();
                foreach (Core.Client.Modules.Data.IData module in modules)
                {
                    if (module.Type != DataTypes.Cloud)
                    {
                        continue;
                    }

                    // Each cloud module answers with its own list, so the handler can fire once
                    // per cloud module.
                    module.GetMetadataVersions(containers, responseHandler);
                }
            }

            /// <summary>
            /// Gets a list of type IData for registered modules
            /// </summary>
            /// <returns></returns>
            public static List<Core.Client.Modules.Data.IData> GetModules()
            {
                List<Core.Client.Modules.Data.IData> modules = new List<Core.Client.Modules.Data.IData>();
                // Asks the core module manager for the modules registered under the Data category;
                // a null answer becomes an empty list, so callers can loop without a null check.
                List<IModule> modulesBase = Core.Client.Modules.Manager.GetModules(Core.Client.Modules.Modules.Data);
                if (modulesBase == null)
                {
                    return modules;
                }

                foreach (IModule module in modulesBase)
                {
                    // This is an explicit cast, so every module registered under the Data category
                    // must implement IData; otherwise it throws InvalidCastException and the
                    // calling operation stops.
                    modules.Add((Core.Client.Modules.Data.IData)module);
                }

                return modules;
            }

            /// <summary>
            /// Creates data modules from the enumeration
            /// </summary>
            /// <returns></returns>
            public static List<IModule> LoadModules()
            {
                List<IModule> modules = new List<IModule>();
                // Enum.GetValues returns the declared members in ascending value order, Local then
                // Cloud, so the list holds a LocalData followed by a CloudData. A combined value
                // such as 3 is not a declared member and is not enumerated.
                foreach (DataTypes type in Enum.GetValues(typeof(DataTypes)))
                {
                    // A new DataTypes member without a case here produces no module; each call
                    // creates new instances rather than reusing earlier ones.
                    switch (type)
                    {
                        case DataTypes.Local:
                            modules.Add(new Core.Client.Modules.Data.LocalData());
                            break;
                        case DataTypes.Cloud:
                            modules.Add(new Core.Client.Modules.Data.CloudData());
                            break;
                    }
                }

                return modules;
            }
        }
    }
}
