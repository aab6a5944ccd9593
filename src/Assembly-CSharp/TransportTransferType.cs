/*
 * Bit flags: Passengers (1) and Cargo (2) combine to 3 when both are set.
 */
using System;

[Flags]
public enum TransportTransferType
{
  None = 0,
  Passengers = 1,
  Cargo = 2,
}
