/*
 * Serializable player and role details passed to SDK agents. User ID and name are private and set
 * only through their setters. Role and server fields can be copied in by reflection from a
 * UserInfoProperties value. ToString produces indented JSON of all seven fields.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CoreKit.Sdk.Agent.Param
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        private string UserId { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        private string UserName { get; set; }

        /// <summary>
        /// 服务器ID
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// 服务器名字
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 角色等级
        /// </summary>
        public string RoleLevel { get; set; }

        public void SetUserId(string userId)
        {
            UserId = userId;
        }

        public void SetUserName(string userName)
        {
            UserName = userName;
        }

        public UserInfo SetUserInfoProperties(UserInfoProperties userInfo)
        {
            userInfo
                .GetType()
                .GetProperties()
                .ToList()
                .ForEach((property) =>
                {
                    // Copies each public property of the struct to the same-named public property
                    // here. Null or empty values are skipped so earlier values survive, and names
                    // with no match are ignored.
                    if (!string.IsNullOrEmpty(property.GetValue(userInfo)?.ToString()))
                    {
                        this.GetType().GetProperty(property.Name)?.SetValue(this, property.GetValue(userInfo));
                    }
                });
            return this;
        }

        public override string ToString()
        {
            // Json.NET serializes only public properties by default, so the private UserId and
            // UserName are added to the parsed object by hand.
            var userInfo = JObject.Parse(JsonConvert.SerializeObject(this));
            userInfo["UserId"] = UserId;
            userInfo["UserName"] = UserName;
            return userInfo.ToString();
        }
    }
}
