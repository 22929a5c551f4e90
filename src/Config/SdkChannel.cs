/*
 * Channel identifier whose equality and hash ignore case. The constructor keeps the given text in
 * Name but compares a lower-cased copy, so "Foo" and "foo" are equal and hash alike.
 */
using CoreKit.Agent;
using CoreKit.Sdk;
using CoreKit.Sdk.Agent.Param;
using CoreKit.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace CoreKit.Config
{
    public class SdkChannel : System.IEquatable<SdkChannel>
    {
        private string channel;

        public SdkChannel(string channel)
        {
            Name = channel;
            this.channel = channel.ToLower();
        }

        /// <summary>
        /// Changing Name later does not affect equality, which uses only the value given to the
        /// constructor.
        /// </summary>
        public string Name { get; set; }

        public bool Equals(SdkChannel other)
        {
            return other != null && channel == other.channel;
        }

        public override bool Equals(object obj) => Equals(obj as SdkChannel);

        public override int GetHashCode() => channel.GetHashCode();
    }
}
