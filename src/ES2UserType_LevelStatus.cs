/// <summary>
/// Saves a LevelStatus through ES2Writer as three ints: BestTime, BestMoves, then Stars. Read takes
/// them back in that same order, so a change to either method's order or count makes earlier saves
/// misread.
/// </summary>
public class ES2UserType_LevelStatus : ES2Type {
	#region Constructors
	public ES2UserType_LevelStatus() : base(typeof(LevelStatus)) {}
	#endregion
	
	#region Methods
	public override void Write(object obj, ES2Writer writer) { 
		LevelStatus l_LevelStatus = ((LevelStatus)obj);
		writer.Write(l_LevelStatus.BestTime);
		writer.Write(l_LevelStatus.BestMoves);
		writer.Write(l_LevelStatus.Stars);
	}
	
	public override object Read(ES2Reader reader) {
		LevelStatus l_LevelStatus = new LevelStatus();
		l_LevelStatus.BestTime = reader.Read<int>();
		l_LevelStatus.BestMoves = reader.Read<int>();
		l_LevelStatus.Stars = reader.Read<int>();
		return l_LevelStatus;
	}
	#endregion
}
