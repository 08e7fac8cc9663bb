namespace NORLETEC.CommServices.DomProccessor
{
	/// <summary>
	/// <para>Event Handler method that processes
	/// DOM events that are captured.</para>
	/// </summary>
	internal delegate void DomEventHandlerFx(object sender, DomEventArgs args);
}
