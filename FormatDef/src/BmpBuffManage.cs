/*
 * A plain holder with no behavior: one preallocated 15 MB byte array plus a length field and a
 * page id.
 */
namespace FormatDef
{
    //页面BMP图像缓存, pageid为0表示空闲
    public class BmpBuffManage
    {
        public byte[] ImgBuf = new byte[15 * 1024 * 1024];
        public int imglen;
        public byte pageid;
    }
}
