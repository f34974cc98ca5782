/*
 * Serializes a PlayerProgress as its pack count, followed by one string key and one LevelStatus
 * list for each pack.
 */
using System;
using System.Collections.Generic;

public class ES2UserType_PlayerProgress : ES2Type {
	#region Constructors
	public ES2UserType_PlayerProgress() : base(typeof(PlayerProgress)) {}
	#endregion
	
	#region Methods
	public override void Write(object obj, ES2Writer writer) { 
		PlayerProgress l_PlayerProgress = ((PlayerProgress)obj);
		writer.Write(l_PlayerProgress.Packs.Count);
		foreach( KeyValuePair<string,List<LevelStatus>> pair in l_PlayerProgress.Packs ) {
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}
	
	/// <summary>
	/// Reads the fields in exactly the order Write emits them: first the count, then a key and a
	/// list for each pack, each added into the new object's Packs.
	/// </summary>
	public override object Read(ES2Reader reader) {
		PlayerProgress l_PlayerProgress = new PlayerProgress();
		
		int l_count = reader.Read<int>();
		for( int i = 0; i < l_count; i += 1 ) {
			l_PlayerProgress.Packs.Add(reader.Read<string>(), reader.ReadList<LevelStatus>());
		}
		
		return l_PlayerProgress;
	}
	#endregion
}
