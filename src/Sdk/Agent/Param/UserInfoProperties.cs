namespace CoreKit.Sdk.Agent.Param
{
    /// <summary>
    /// 可设置的用户角色信息
    /// </summary>
    public struct UserInfoProperties
    {
        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 服务器ID
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// 服务器名字
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// 角色等级
        /// </summary>
        public string RoleLevel { get; set; }
    }
}
