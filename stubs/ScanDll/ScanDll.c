/* Stands for ScanDll.dll (scanner and ET199 dongle): the dongle functions; no dongle is ever present. */

/* 1 = dongle found; there is none */
int CheckDog_et199(void)
{
    return 0;
}

/* serial number of the dongle: none to read */
int GetSno_et199(char *sno)
{
    if (sno) sno[0] = 0;
    return -1;
}
