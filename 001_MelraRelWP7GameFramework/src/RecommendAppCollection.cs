/*
 * Holds the list of recommended apps as a data contract for serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace MelraRel.WP7.GameFramework
{            
	[DataContract(Namespace = "http://www.studio.example")]
    public class RecommendAppCollection
    {
		/// <summary>
		/// The serialized member is named apps rather than the property name.
		/// </summary>
		[DataMember(Name = "apps")]
        public List<RecommendApp> RecommendApps { get; set; }
    }
}
