/// Воздушный транспорт в другой локации
public class AirTransportDummy : TransportDummy
{
}
