namespace ZENVEFEN
{
	/// <summary>
	/// One problem of a customer car. A value type: IssueManager fills every field of a local
	/// copy and replaces list entries instead of changing them in place.
	/// </summary>
	public struct Issue
	{
		public IssueType type;
		public IssueStatus status;
		/// <summary>
		/// The scene where the issue is fixed (SceneManager's scene names, or "Engine").
		/// </summary>
		public string scene;
		public bool isFixed;
	}
}
