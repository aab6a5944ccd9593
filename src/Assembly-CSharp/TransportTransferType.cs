using System;

[Flags]
public enum TransportTransferType
{
  None = 0,
  Passengers = 0,
  Cargo = 0,
}
