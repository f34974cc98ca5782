/*
 * Serializable data for info messages: InfoMessageList holds the messages, and each message has
 * texts, a list of actions and display limits kept as plain fields. HasFlag and GetFlag read the
 * flags string as a ';'-separated list of entries, each either a name or name=value.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PelnoNor.Utils;
using PelnoNor.Ads;
using PelnoNor.BrareLinServer;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace PelnoNor.BrareLinServer
{
	[System.Serializable]
	public class InfoMessage
	{
		[System.Serializable]
		public class ActionItem
		{
            public Action actionFunc;
            public string label;
			public string	target_type;
			public string	target;   
			public bool		prevents_future_displays;			
		}
		[System.Serializable]
		public class LocalizationItem
		{
			public string													lang;	
			public string													str;	
		}
        public string id;
        public string app_id;
		public string use_resource_id;
		public string title;
		public string description;
		public List<ActionItem> actions;
		public string flags;
		public string display_mode;
		public int display_seconds_interval;
		public int display_count_interval;
		public string display_daytime_start;
		public string display_daytime_end;
		public int first_display_after_seconds;
		public int first_display_after_launches;
		public int max_view_count;
		public string date_start;
		public string date_end;
		public bool debug_only;


		/// <summary>
		/// Also true for an entry "name=" with nothing after it, since GetFlag returns "" there,
		/// not null.
		/// </summary>
		public bool			HasFlag( string flag )
		{
			return GetFlag( flag ) != null;
		}
		public string		GetFlag( string flag )
		{
			if ( flags == null || flag == null )
				return null;

			// Example: with flags "a=1; b", GetFlag("a") is "1", GetFlag("b") is "true" and
			// GetFlag("c") is null. Only whole entries are trimmed, so " a = 1" is split into "a "
			// and " 1" and does not match "a". With two '=' signs, as in "x=p=q", only "p" is
			// returned. When a name appears twice, the first entry wins.
			foreach ( var flagUnit in flags.Split( ';' ) )
			{
				var unit = flagUnit.Trim().Split( '=' );
				if ( unit[ 0 ] == flag ) // found it
				{
					if ( unit.Length > 1 )
						return unit[ 1 ];
					else
						return "true"; // just means setting flag
				}
			}

			return null;
		}
	}

	[System.Serializable]
	public class InfoMessageList
	{
		public List<InfoMessage>		messages;
	}
}
