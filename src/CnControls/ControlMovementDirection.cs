/*
 * Flags enum of movement axes, where Both (3) is Horizontal combined with Vertical.
 */
using System;

namespace CnControls
{
    [Flags]
    public enum ControlMovementDirection
    {
        Horizontal = 1,
        Vertical = 2,
        Both = 3
    }
}
