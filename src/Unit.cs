namespace Common
{
	/// <summary>
	/// Units that Units.ConvertTo converts into.
	/// </summary>
	public enum Unit
	{
		Pa,
		K
	}
}
