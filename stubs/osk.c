/* Stand-in for the Windows On-Screen Keyboard (osk.exe), a host program that is not rebuilt here.
   Built to /WINDOWS/system32/osk.exe, which Mono runs for C:\WINDOWS\system32\osk.exe:
   it prints one line with its process id and runs until it is ended. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    printf("osk stand-in started, pid %d\n", (int)getpid());
    fflush(stdout);
    for (;;)
    {
        pause();
    }
}
