/*
 * Callback delegate that takes a list of BillingProduct objects.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void RequestProductsCallback  (List<BillingProduct> products)  ;
