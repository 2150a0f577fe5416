/*
 * Entry point: creates UniverseForm and runs its message loop.
 */
using System;
using System.Windows.Forms;

namespace UniverseConquest2 {
static class Program
{
    [MTAThread]
    static void Main()
    {
        UniverseForm form = new UniverseForm();
        Application.Run(form);
    }
}
}
