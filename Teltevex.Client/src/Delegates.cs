namespace Teltevex.Client
{
	/// <summary>
	/// Handler of an event that passes only its sender.
	/// </summary>
	public delegate void SimpleEventHandler(object Sender);
}

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Handler of a request to edit a value by choosing one of the given choices.
	/// </summary>
	public delegate void ChoiceEditHandler(string Name, string Value, string[] Choices);
}

namespace Teltevex.Client.GUI.ThreadSafe
{
	/// <summary>
	/// A method without arguments, as invoked across threads.
	/// </summary>
	public delegate void VEmpty();

	/// <summary>
	/// A method taking a string.
	/// </summary>
	public delegate void VString(string Value);

	/// <summary>
	/// A method taking a sender and a string.
	/// </summary>
	public delegate void VObjectString(object Sender, string Value);

	/// <summary>
	/// A method taking a name and a value.
	/// </summary>
	public delegate void VStringObject(string Name, object Value);

	/// <summary>
	/// A method taking two strings.
	/// </summary>
	public delegate void VStringString(string Name, string Value);
}
