/*
 * Holds the Mogade driver built from a key and secret, together with the player name used for
 * leaderboards. MogadeDriver is null until Init runs. Init also replaces the full system user name
 * set at construction with DefaultUsername.
 */
using System;
using System.Collections.Generic;
using Mogade;

namespace Paris.Engine.System.Leaderboards
{
    public class LeaderboardManager : LeaderboardManagerBase
    {
        private string m_mogadeKey = "";
        private string m_mogadeSecret = "";
        private Driver m_mogadeDriver;
        private string m_sUserName = global::System.Environment.UserName;

        public Driver MogadeDriver { get { return m_mogadeDriver; } }
        public override string Username
        {
            get { return m_sUserName; }
            // Every assignment goes through the base class's ValidateUsername.
            set { m_sUserName = ValidateUsername(value); }
        }

        public override string DefaultUsername
        {
            get
            {
                string name = global::System.Environment.UserName;
                // Keeps only the first 10 characters, so a 15-character user name is cut to 10.
                if (name.Length > 10)
                {
                    name = name.Remove(10);
                }
                return name;
            }
        }

        public override string UserUniqueID
        {
            // Concatenates the user name, machine name, OS version and processor count with no
            // separators.
            get { return global::System.Environment.UserName + global::System.Environment.MachineName + global::System.Environment.OSVersion + global::System.Environment.ProcessorCount; }
        }

        public void Init(string i_sMogadeKey, string i_sMogadeSecret)
        {
            base.Init();
            m_sUserName = DefaultUsername;
            m_mogadeKey = i_sMogadeKey;
            m_mogadeSecret = i_sMogadeSecret;
            m_mogadeDriver = new Driver(m_mogadeKey, m_mogadeSecret);
        }
    }
}
