/*
 * Reads and writes named data containers and their version numbers on the server for the signed-in
 * user. Each request is packed into an OpModel carrying the session id, session token, application
 * id and organization id, and sent through Manager.SendWebOp. Results reach the caller
 * asynchronously through the handler passed in. Each container call needs Manager.activeSession
 * before it sends anything; without a session, or when the request fails, the handler gets a
 * default instead: -1, null, false, or a list whose entries all have version -1. A static version
 * cache, filled only by GetMetadataVersions, lets some version lookups answer at once without a
 * request.
 */
using System;
using System.Collections.Generic;
using Norvelia.Core.Shared;
using Norvelia.Core.Shared.Models.Client;
using static Norvelia.Data;

namespace Norvelia.Core.Client.Modules.Data
{
    /// <summary>
    /// Cloud implementation of IData; the local file-based counterpart is LocalData.
    /// </summary>
    public class CloudData : IData, IModule
    {
        /// <summary>
        /// Reported through the IData interface so callers can tell the cloud backend apart from
        /// the local one.
        /// </summary>
        DataTypes IData.Type { get { return DataTypes.Cloud; } }

        #region Containers

        /// <summary>
        /// Static, so one list is shared by every CloudData instance. It starts empty and is only
        /// replaced, as a whole, by a successful GetMetadataVersions. The lookups below return the
        /// first entry that matches.
        /// </summary>
        private static List<ContainerModel> CachedVersions = new List<ContainerModel>();

        /// <summary>
        /// Looks up the version of one of the session user's containers in the current application.
        /// A cache hit calls the handler synchronously, before this method returns; otherwise the
        /// answer arrives later from the web op.
        /// </summary>
        public void GetVersion(string container, Action<string, int> responseHandler)
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    // -1 is the "no version known" value that every version lookup here reports on
                    // failure.
                    responseHandler(container, -1);
                }
                return;
            }

            // A cached entry counts only if both its name and its UserId match the session user,
            // so entries cached for another user id are skipped.
            foreach (var item in CachedVersions)
            {
                if (item.Name == container && item.UserId == session.Id)
                {
                    responseHandler(container, item.Version);
                    return;
                }
            }

            // The envelope names the caller, and the serialized ContainerModel in Data names whose
            // container is asked for; here both are the session user.
            var packet = new OpModel
            {
                Action = "Container_Get_Version",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = session.Id, Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(container, -1);
                    }
                    else
                    {
                        // A successful response is parsed as a decimal integer and passed on as
                        // the version.
                        responseHandler(container, Convert.ToInt32(response));
                    }
                }
            });
        }

        /// <summary>
        /// Versions here are looked up for any user and application. The cache is searched first,
        /// so a hit needs no session; the cache holds the current application's versions only.
        /// </summary>
        public void GetVersion(string userId, string applicationId, string container, Action<string, int> responseHandler)
        {
            // The application id check compares only the argument with the current settings, not
            // the cached entry, so a request for another application always goes to the server.
            foreach (var item in CachedVersions)
            {
                if (item.Name == container && item.UserId == userId && applicationId == Manager.Settings.ApplicationId)
                {
                    responseHandler(container, item.Version);
                    return;
                }
            }

            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(container, -1);
                }
                return;
            }

            // The envelope still authenticates as the session user, while Data carries the
            // requested userId, and ApplicationId is taken from the argument.
            var packet = new OpModel
            {
                Action = "Container_Get_Version",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = applicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = userId, Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(container, -1);
                    }
                    else
                    {
                        responseHandler(container, Convert.ToInt32(response));
                    }
                }
            });
        }

        /// <summary>
        /// Gets the versions of several of the session user's containers in a single request. The
        /// defaults list is built before anything else so that every failure path returns one entry
        /// per requested name, in the same order, each with version -1. For example, ["a", "b"]
        /// with no session gives [{a, "0", -1}, {b, "0", -1}].
        /// </summary>
        public void GetVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var defaults = new List<ContainerModel>();
            foreach (var item in containers)
            {
                defaults.Add(new ContainerModel { Name = item, UserId = "0", Version = -1 });
            }

            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }
                return;
            }

            // With a session present, the defaults are rewritten to the session user. They serve
            // both as the request body and as the fallback if the call fails.
            foreach (var item in defaults)
            {
                item.UserId = session.Id;
            }

            var packet = new OpModel
            {
                Action = "Container_Get_Versions",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(defaults)
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(defaults);
                    }
                    else
                    {
                        // On success the handler gets the server's list, not the defaults, so its
                        // entries and order depend on the response. The cache is left as it was.
                        responseHandler(Manager.Deserialize<List<ContainerModel>>(response));
                    }
                }
            });
        }

        /// <summary>
        /// Same as the overload above, but for any user and application. The defaults keep the
        /// given userId even when there is no session. The cache is neither read nor written here.
        /// </summary>
        public void GetVersions(string userId, string applicationId, List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var defaults = new List<ContainerModel>();
            foreach (var item in containers)
            {
                defaults.Add(new ContainerModel { Name = item, UserId = userId, Version = -1 });
            }

            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Get_Versions",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = applicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(defaults)
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(defaults);
                    }
                    else
                    {
                        responseHandler(Manager.Deserialize<List<ContainerModel>>(response));
                    }
                }
            });
        }

        /// <summary>
        /// Looks up the version of a metadata container, which is addressed by the user id "0"
        /// rather than by a real user. The cache is searched before the session is checked, so a
        /// cached version is returned even when no one is signed in.
        /// </summary>
        public void GetMetadataVersion(string container, Action<string, int> responseHandler)
        {
            foreach (var item in CachedVersions)
            {
                if (item.Name == container && item.UserId == "0")
                {
                    responseHandler(container, item.Version);
                    return;
                }
            }

            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(container, -1);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Get_Version",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = "0", Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    // An empty response is treated like a failure and reported as -1, so it is
                    // never handed to Convert.ToInt32.
                    if (success == false || response.Length == 0)
                    {
                        responseHandler(container, -1);
                    }
                    else
                    {
                        responseHandler(container, Convert.ToInt32(response));
                    }
                }
            });
        }

        /// <summary>
        /// Fetches the versions of several metadata containers (user id "0"). This is the only
        /// method that replaces CachedVersions, so the single-container version lookups only get
        /// cache hits after it has succeeded.
        /// </summary>
        public void GetMetadataVersions(List<string> containers, Action<List<ContainerModel>> responseHandler)
        {
            var defaults = new List<ContainerModel>();
            foreach (var item in containers)
            {
                defaults.Add(new ContainerModel { Name = item, UserId = "0", Version = -1 });
            }

            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to retrieve container versions without being authenticated.");
                    responseHandler(defaults);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Get_Versions",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(defaults)
            };

            // Without a handler the cache is still refreshed.
            responseHandler = responseHandler ?? delegate { };
            // The handler is no longer checked for null here, because the line above swapped a
            // null handler for an empty delegate.
            Manager.SendWebOp(packet, (success, response) =>
            {
                if (success == false)
                {
                    responseHandler(defaults);
                }
                else
                {
                    // A failed call leaves the old cache in place.
                    CachedVersions = Manager.Deserialize<List<ContainerModel>>(response);
                    // The handler receives the cache list itself, so anything that changes that
                    // list also changes what later cache lookups find.
                    responseHandler(CachedVersions);
                }
            });
        }

        /// <summary>
        /// Loads the contents of any user's container in any application and deserializes them as
        /// T. Because T must be a class, null can stand for "nothing loaded": it is returned when
        /// there is no session and when the request fails.
        /// </summary>
        public void LoadContainer<T>(string userId, string applicationId, string container, Action<string, T> responseHandler) where T : class
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, null);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Load",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = applicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = userId, Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(container, null);
                    }
                    else
                    {
                        responseHandler(container, Manager.Deserialize<T>(response));
                    }
                }
            });
        }

        /// <summary>
        /// Loads the session user's own container in the current application. On failure the result
        /// is null, as in the overload above.
        /// </summary>
        public void LoadContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, null);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Load",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = session.Id, Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(container, null);
                    }
                    else
                    {
                        responseHandler(container, Manager.Deserialize<T>(response));
                    }
                }
            });
        }

        /// <summary>
        /// Loads a metadata container, addressed by user id "0", in the current application. A
        /// session is still required, even though the container does not belong to the user.
        /// </summary>
        public void LoadMetaContainer<T>(string container, Action<string, T> responseHandler) where T : class
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to Load containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, null);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Load",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { UserId = "0", Name = container })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    if (success == false)
                    {
                        responseHandler(container, null);
                    }
                    else
                    {
                        responseHandler(container, Manager.Deserialize<T>(response));
                    }
                }
            });
        }

        /// <summary>
        /// Saves data as the session user's container in the current application. The data is
        /// serialized twice: first to a string stored in ContainerModel.Data, then together with
        /// the whole model into the packet. The model sets no UserId, so the only user information
        /// sent is the one in the envelope.
        /// </summary>
        public void SaveContainer<T>(string container, T data, Action<string, bool> responseHandler) where T : class
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to Save containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, false);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Save",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = Manager.Serialize(new ContainerModel { Name = container, Data = Manager.Serialize(data) })
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    // The response body is ignored; the handler learns only whether the web op
                    // succeeded.
                    responseHandler(container, success);
                }
            });
        }

        /// <summary>
        /// Deletes one of the session user's containers. Unlike the other calls, Data here is the
        /// raw container name, not a serialized ContainerModel.
        /// </summary>
        public void DeleteContainer(string container, Action<string, bool> responseHandler)
        {
            var session = Manager.activeSession;
            if (session == null)
            {
                if (responseHandler != null)
                {
                    UnityEngine.Debug.LogErrorFormat("Unable to Delete containers without being authenticated. Try using Utils.LoadLocal instead.");
                    responseHandler(container, false);
                }
                return;
            }

            var packet = new OpModel
            {
                Action = "Container_Delete",
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Manager.Settings.ApplicationId,
                OrganizationId = Manager.Settings.OrganizationId,

                Data = container
            };

            Manager.SendWebOp(packet, (success, response) =>
            {
                if (responseHandler != null)
                {
                    responseHandler(container, success);
                }
            });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Neither lifecycle hook touches CachedVersions, so the static cache lives on across
        /// module loads and unloads for as long as the process runs.
        /// </summary>
        public void OnLoad() { }

        public void OnUnload() { }

        #endregion
    }
}
