/*
 * Base model whose version number is serialized to JSON under the key "_v".
 */
using System;
using Newtonsoft.Json;

namespace  Norvelia.Core.Client
{
  	[Serializable]
	public class Object 
	{	
    	[JsonProperty("_v")]
		public int Version {get;set;}
	}
}
