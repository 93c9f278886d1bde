/* Stand-in for kernel32.dll's AttachConsole, which Program calls first in console mode.
 * Mono maps kernel32.dll onto its own process and has no such export; stubs/run preloads this
 * library so the call is found. Under Mono the process already writes to the terminal it was
 * started from, so there is nothing to attach: it reports success. */
int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}
