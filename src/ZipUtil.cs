/*
 * Compresses byte arrays to files in a small format, a 4-byte length written by BinaryWriter
 * followed by a BZip2 stream, and reads that format back. The static methods do the work in one
 * call, while the coroutines split it across frames. CoDecompressBytes also parses the result as
 * level JSON and stores it in GameDataManager.
 */
using System.Collections;
using ICSharpCode.SharpZipLib.BZip2;
using UnityEngine;
using System.IO;

public class ZipUtil : Singleton<ZipUtil>
{
    private void Awake()
    {
        // Keeps the instance across scene loads, so coroutines it runs are not stopped by a scene
        // change.
        DontDestroyOnLoad(Singleton<ZipUtil>.Instance);
    }

    public static void CompressBytesToFile(byte[] data, string fileName, int blockSize = 1)
    {
        using (MemoryStream msBZip2 = new MemoryStream())
        {
            //데이타 길이를 기록한다. 
            int size = data.Length;
            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);
                using (BZip2OutputStream osBZip2 = new BZip2OutputStream(msBZip2, blockSize))
                {
                    osBZip2.Write(data, 0, size);
                }
                
                // Written only after the BZip2 stream has been disposed, which finishes the
                // compressed data; copying the buffer earlier would leave out the last block.
                File.WriteAllBytes(fileName, msBZip2.ToArray());
                
                
            }
        }
    }
    
     IEnumerator CoCompressFile(byte[] data, string fileName)
    {
        using (MemoryStream msBZip2 = new MemoryStream(data.Length))
        {
            //데이타 길이를 기록한다. 
            int size = data.Length;
            using (BinaryWriter writer = new BinaryWriter(msBZip2))
            {
                writer.Write(size);
                using (BZip2OutputStream BZip2OutStream = new BZip2OutputStream(msBZip2))
                {
                    // Writes 1024 bytes per frame, then the remainder: for 2500 bytes, two chunks
                    // cover bytes 0 to 2047 and the last 452 start at offset 2048.
                    for (int i = 0; i < size / 1024; i++)
                    {
                        BZip2OutStream.Write(data, i * 1024, 1024);
                        yield return null;
                    }
                    int nRestSize = size % 1024;
                    BZip2OutStream.Write(data, size - nRestSize, nRestSize);
               }
                
                File.WriteAllBytes(fileName, msBZip2.ToArray());
                
            }
        }
    }
    
    public static byte[] DecompressBytesFromFile(string zipFileName)
    {
        byte[] bytes = File.ReadAllBytes(zipFileName);
        
        
        return DecompressBytes(bytes);
    }

    public static byte[] DecompressBytes(byte[] data)
    {
        //MemoryStream으로부터 데이타 길이를 읽는다.
        using (MemoryStream msBZip2 = new MemoryStream(data))
        {
            using (BinaryReader reader = new BinaryReader(msBZip2))
            {
                // The length header gives the exact output size, so the buffer can be allocated
                // before decompressing.
                int size = reader.ReadInt32();
                using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                {
                    byte[] bytesUncompressed = new byte[size];
                    isBZip2.Read(bytesUncompressed, 0, size);
                    
                    return bytesUncompressed;
                }
            }
        }
    }

    public void AsyncLoadFileData(byte[] data)
    {
        StartCoroutine(CoDecompressBytes(data));
    }
    public IEnumerator CoDecompressBytes(byte[] data)
    {
         Debug.LogFormat("DecompressBytesFromFile start : {0}", Time.realtimeSinceStartup);
         
         using (MemoryStream msBZip2 = new MemoryStream(data))
         {
             using (BinaryReader reader = new BinaryReader(msBZip2))
             {
                 int size = reader.ReadInt32();
                 using (BZip2InputStream isBZip2 = new BZip2InputStream(msBZip2))
                 {
                     byte[] bytesUncompressed = new byte[size];
                     // Reads 65536 bytes per frame: 150000 bytes take two full reads covering
                     // 131072 bytes, then a final 18928-byte read at offset 131072.
                     int nLoopCount = size / 65536;
                     
                     for (int i = 0; i < nLoopCount; i++)
                     {
                         isBZip2.Read(bytesUncompressed, i * 65536, 65536);
                         yield return null;
                     }
                     
                     int nRestSize = size % 65536;
                     isBZip2.Read(bytesUncompressed, size - nRestSize, nRestSize);
                     
                     // The decompressed bytes must be UTF-8 JSON for an array of
                     // GameLevelDataContainer; only the first element is used.
                     GameLevelDataContainer[] gameLevelDataContainers = JsonHelper.FromJson<GameLevelDataContainer>(System.Text.Encoding.UTF8.GetString(bytesUncompressed));
                     GameDataManager.LevelData = gameLevelDataContainers[0];
                     
                     //파일데이타적용 후에 첫 시작데이타를 업데이트한다.
                     int  nLevelCount = Singleton<GameDataManager>.Instance.LoadFirstInitDataCount();
                     // Keeps only the first nLevelCount rank entries; RemoveRange throws if
                     // nLevelCount is negative or larger than the list's count.
                     gameLevelDataContainers[0].gameRankList.RemoveRange(nLevelCount, gameLevelDataContainers[0].gameRankList.Count - nLevelCount);
                     
                     Debug.LogFormat("DecompressBytesFromFile end : {0}", Time.realtimeSinceStartup);
                 }
             }
         }
    }
}
