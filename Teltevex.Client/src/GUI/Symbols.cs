namespace Teltevex.Client.GUI
{
	/// <summary>
	/// The symbols Art.GetSymbols draws; page files name them (symbol="Play").
	/// </summary>
	public enum Symbols
	{
		None, ArrowDown, ArrowRight, Back, Clock, Compare, Discount, Drop, Forward, Left, Loading, Menu,
		Pause, Play, PLAY_BACKWARD, PLAY_FORWARD, PlayMedia, Plus, Print, Restart, Right, Rise, Trash, View
	}
}
