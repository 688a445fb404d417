/*
 * Web API contract in which every method returns void and hands its result to a callback. Login
 * yields a response wrapper holding error, message and user data. Logout, Pause and Unpause yield
 * a bool. The list methods yield agents, queues or users.
 */
using System;
using System.Collections.Generic;
using Solbemex.Model;
using PhoneBar.Model;

namespace PhoneBar.MotionAPI.Interfaces
{
    public interface IWebApi
    {
        MotionVersionEnum MotionVersion { get; }
        /// <summary>
        /// Check the Error flag before using Data.
        /// </summary>
        void Login(string username, string password, Action<IWebApiResponse<IUserResponse>> callback);
        void Logout(Action<bool> callback);
        void GetPauses(Action<List<IInfoPauseResponse>> callback);
        void Pause(string type, Action<bool> callback);
        void Unpause(Action<bool> callback);
        void GetAgents(Action<List<Agent>> callback);
        void GetRPCQueues(Action<List<Queue>> callback);
        /// <summary>
        /// Queues are looked up by a channel string; GetUsersByQueue takes a numeric queue id.
        /// </summary>
        void GetUserQueues(string channel, Action<List<Queue>> callback);
        void GetUsersByQueue(int queueId, Action<List<User>> callback);
    }
}
