/*
 * Event delegate that carries the sender and a damageable flag.
 */
using UnityEngine;

public delegate void TransportDamageableEventHandler  (object sender,bool damageable);
