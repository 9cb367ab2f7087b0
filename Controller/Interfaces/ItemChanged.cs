/*
 * Callback signature reporting whether an item change succeeded, plus error text.
 */
using System;

namespace Controller.Interfaces
{
    public delegate void ItemChanged(bool success, String error);
}
