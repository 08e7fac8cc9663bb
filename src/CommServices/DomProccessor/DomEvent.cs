namespace NORLETEC.CommServices.DomProccessor {
    /// <summary>
    /// Custom defined Dom Event Enumerations
    /// Corresponds to Names of Dom Events.
    /// </summary>
    internal enum DomEvent {
		/// <summary>
		/// Custom Defined event names
		/// </summary>
		none = 0,
		/// <summary>
		/// The member names are lower case because they match the DOM event names by text; renaming
		/// one breaks that match.
		/// </summary>
		help,
		click,
		dblclick,
		keyup,
		keydown,
		keypress,
		mouseup,
		mousedown,
		mousemove,
		mouseout,
		mouseover,
		readystatechange,
		afterupdate,
		rowexit,
		rowenter,
		dragstart,
		selectstart,
		beforeupdate,
		errorupdate
    } //enum
} //namespace
