/*
 * Event delegate that carries the sender and an integer damage amount.
 */
using UnityEngine;

public delegate void TransportDamageEventHandler  (object sender,int damage);
