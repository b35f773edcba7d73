namespace HTTPScan
{
    class Listener
    {
        //图像服务器本机存放图像的根目录，空表示不在图像服务器上运行
        public static string gdir = "";
    }
}
