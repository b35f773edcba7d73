/*
 * Image-server file protocol codes; client codes reuse server values, so a code's meaning depends
 * on its sender.
 */
namespace HTTPScan
{
    //图像服务器传文件协议命令字
    public enum commands
    {
        //服务器发出
        dsizefilename = 1,
        fileready = 2,
        filetranok = 3,
        filetranbad = 4,
        ok = 5,
        updateinfobad = 6,
        filesbad = 7,
        //客户端发出
        tsendnextfile = 1,
        timagefileready = 2,
        tclosefiletrans = 4
    }
}
