/*
 * Runs client-side group requests over the socket and reports group events to subscribers. Join,
 * Leave and SendMessage each call Manager.Validate with three Required options and then fetch the
 * session. If either check fails, they log an error and return without sending anything. Otherwise
 * they build a SocketOpModel that carries the session's id and token and the configured
 * application id, and pass it to SendSocketOp. The Action number and the Instance field tell the
 * requests apart: Join sends 1 with an empty Instance, Leave sends 4 and SendMessage sends 2 or 3,
 * both with the group id. The nested Internal methods raise the public events, and GetGroup reads
 * the manager's CurrentGroups.
 */
using System;
using UnityEngine;
using Norvelia;
using Norvelia.Core.Client.Modules;
using Norvelia.Core.Shared.Models.Client;

namespace Norvelia
{
    public static class Groups
    {
        public static class Utils
        {
            /// <summary>
            /// Looks up groupId in the manager's CurrentGroups and returns the stored model, or
            /// null when that id is absent, so callers must null-check the result; no request is
            /// sent.
            /// </summary>
            public static GroupModel GetGroup(string groupId)
            {
                if (Core.Client.Modules.Manager.CurrentGroups.ContainsKey(groupId))
                {
                    return Core.Client.Modules.Manager.CurrentGroups[groupId];
                }
                return null;
            }
        }

        /// <summary>
        /// Each method raises the matching public event with its arguments unchanged; the null
        /// check skips the call when nobody is subscribed, where invoking the event would otherwise
        /// throw a NullReferenceException.
        /// </summary>
        public static class Internal
        {
            public static void GroupQueued(string groupId)
            {
                if (OnGroupQueued != null)
                {
                    OnGroupQueued(groupId);
                }
            }

            public static void GroupJoined(string groupId)
            {
                if (OnGroupJoined != null)
                {
                    OnGroupJoined(groupId);
                }
            }

            public static void GroupClosed(string groupId)
            {
                if (OnGroupClosed != null)
                {
                    OnGroupClosed(groupId);
                }
            }

            public static void GroupMessageReceived(string groupId, string senderId, string message)
            {
                if (OnGroupMessageReceived != null)
                {
                    OnGroupMessageReceived(groupId, senderId, message);
                }
            }

            public static void GroupMemberEntered(string groupId, string memberId)
            {
                if (OnGroupMemberEntered != null)
                {
                    OnGroupMemberEntered(groupId, memberId);
                }
            }

            public static void GroupMemberExited(string groupId, string memberId)
            {
                if (OnGroupMemberExited != null)
                {
                    OnGroupMemberExited(groupId, memberId);
                }
            }
        }

        public static event Action<string> OnGroupQueued;

        public static event Action<string> OnGroupJoined;

        public static event Action<string> OnGroupClosed;

        /// <summary>
        /// Handlers receive the group id, the sender id and the message text, in the order
        /// GroupMessageReceived passes them.
        /// </summary>
        public static event Action<string, string, string> OnGroupMessageReceived;

        /// <summary>
        /// Handlers receive the group id first and the member id second; OnGroupMemberExited uses
        /// the same order.
        /// </summary>
        public static event Action<string, string> OnGroupMemberEntered;

        public static event Action<string, string> OnGroupMemberExited;

        public static void Join(JoinGroupModel model)
        {
            // Any result other than SUCCESS stops the call before the session is read, so no op is
            // built or sent.
            Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Required);
            if (result != Manager.ResponseTypes.SUCCESS)
            {
                Debug.LogErrorFormat("Unable to join a group. Result [{0}]", result.ToString());
                return;
            }

            var session = Manager.GetSession();
            if (session == null)
            {
                Debug.LogErrorFormat("Unable to join a group. Session is invalid.");
                return;
            }

            // The bracketed capacity pair is logged maximum first, then minimum.
            Debug.LogFormat("Requesting to join group: Capacity [{0}, {1}], Name [{2}], Region [{3}], Shared [{4}] Type [{5}] UserData [{6}]", model.Capacity_Maximum, model.Capacity_Minimum, model.Name, model.Region, model.SharedData, model.Type, model.UserData);
            // Instance stays empty because a join request names no group id; the wanted group is
            // described only by the serialized model placed in Data.
            var op = new SocketOpModel
            {
                Action = 1,
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = string.Empty,
                Data = Core.Client.Modules.Manager.Serialize(model)
            };
            Debug.LogFormat("Requesting to join group: Serialized [{0}]", op.Data);
            Core.Client.Modules.Manager.SendSocketOp(op);
        }

        public static void Leave(string groupId)
        {
            Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Required);
            if (result != Manager.ResponseTypes.SUCCESS)
            {
                Debug.LogErrorFormat("Unable to leave a group. Result [{0}]", result.ToString());
                return;
            }

            var session = Manager.GetSession();
            if (session == null)
            {
                Debug.LogErrorFormat("Unable to leave a group. Session is invalid.");
                return;
            }

            // No Data is set, so the op keeps SocketOpModel's default for it; the group to leave
            // travels only in Instance.
            var op = new SocketOpModel
            {
                Action = 4,
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = groupId
            };
            Core.Client.Modules.Manager.SendSocketOp(op);
        }

        public static void SendMessage(string groupId, string message, bool includeSelf = false)
        {
            Manager.ResponseTypes result = Manager.Validate(Manager.ValidationOptions.Required, Manager.ValidationOptions.Required, Manager.ValidationOptions.Required);
            if (result != Manager.ResponseTypes.SUCCESS)
            {
                Debug.LogErrorFormat("Unable to send message to group. Result [{0}]", result.ToString());
                return;
            }

            var session = Manager.GetSession();
            if (session == null)
            {
                Debug.LogErrorFormat("Unable to send message to group. Session is invalid.");
                return;
            }

            var op = new SocketOpModel
            {
                Action = !includeSelf ? 2 : 3,
                UserId = session.Id,
                Token = session.SessionToken,
                ApplicationId = Core.Client.Modules.Manager.Settings.ApplicationId,
                Instance = groupId,
                Data = message
            };
            Core.Client.Modules.Manager.SendSocketOp(op);
        }
    }
}
