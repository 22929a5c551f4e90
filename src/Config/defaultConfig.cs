/*
 * Static factory returning a fixed sample GameConfig: ID and name are set and the version is
 * 1.0.0. Its distribution allows native login plus phone-number password login and uses the
 * China-mainland privacy policy. Profiles and additional rules are left at their defaults.
 */
using System;
using System.Collections.Generic;
using CoreKit.Config;
using UnityEngine;

namespace CoreKit.Config
{
    public class defaultConfig : GameConfig
    {
        /// <summary>
        /// Builds a new object on each call, of type GameConfig rather than defaultConfig, so
        /// callers can change it freely.
        /// </summary>
        public static GameConfig getGameCofnig()
        {
            return new GameConfig()
            {
                Id = "1",
                Name = "test",
                Version = "1.0.0",
                Distro = new DistroInfo()
                {
                    Id = "1",
                    Name = "test",
                    GrantTypes = new List<IGrantType>()
                    {
                        //账号登录
                        new NativeAuthGrantType()
                        {
                            // The native grant gets the same Type string as the password grant
                            // below.
                            Type = "Password",
                        },
                        //账密
                        new PasswordAuthGrantType()
                        {
                            Type = "Password",
                            AllowLogin = PasswordAuthAccountType.Phone,
                            //允许注册
                            AllowRegister = new AllowRegister()
                            {
                                //允许手机号
                                AccountType = PasswordAuthAccountType.Phone,
                                //不会打开前端注册页面
                                Disabled = true
                            },
                        }
                    },
                    Profiles = new Profiles(),
                    ShowPrivacyPolicy = PrivacyPolicyKind.ChinaMainland,
                    AdditionalRules = new AdditionalRules()
                }
            };
        }
    }
}
