/// <summary>
/// Heading on the street grid: Arriba is +z, Abajo -z, Izquierda -x and Derecha +x.
/// </summary>
public enum Direccion
{
	Arriba,
	Abajo,
	Izquierda,
	Derecha
}
