/*
 * Holds the map characters around one street cell and lists which neighbours can be entered
 * without turning back.
 */
using System.Collections.Generic;

public class StreetInfo
{
	public string Id { get; set; }
	public char Current { get; set; }
	public char Above { get; set; }
	public char Below { get; set; }
	public char Left { get; set; }
	public char Right { get; set; }

	private bool canGoToRight() { return Right != ' '; }
	private bool canGoToLeft() { return Left != ' '; }
	/// <summary>
	/// Vertical moves also treat '=' as blocked.
	/// </summary>
	private bool canGoToUp() { return Above != ' ' && Above != '='; }
	private bool canGoToDown() { return Below != ' ' && Below != '='; }

	/// <summary>
	/// Order is down, left, up, right, skipping the reverse of currentDireccion; heading Derecha
	/// with all sides open gives Abajo, Arriba, Derecha.
	/// </summary>
	internal List<Direccion> GetCaminosPosibles(Direccion currentDireccion)
	{
		var ret = new List<Direccion>();
		if (canGoToDown() && currentDireccion != Direccion.Arriba) { ret.Add(Direccion.Abajo); }
		if (canGoToLeft() && currentDireccion != Direccion.Derecha) { ret.Add(Direccion.Izquierda); }
		if (canGoToUp() && currentDireccion != Direccion.Abajo) { ret.Add(Direccion.Arriba); }
		if (canGoToRight() && currentDireccion != Direccion.Izquierda) { ret.Add(Direccion.Derecha); }
		return ret;
	}
}
