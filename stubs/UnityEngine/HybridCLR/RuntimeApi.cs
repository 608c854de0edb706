// Stand-in for HybridCLR's RuntimeApi: loading supplementary AOT metadata checks that the bytes are a PE
// image; the .NET runtime needs no metadata supplement, so nothing else happens.
using System;

namespace HybridCLR
{
    public enum HomologousImageMode
    {
        Consistent,
    }

    public enum LoadImageErrorCode
    {
        OK,
        BAD_IMAGE_FORMAT,
    }

    public static class RuntimeApi
    {
        // A PE image starts with "MZ" and holds at 0x3C the offset of the "PE\0\0" signature.
        public static LoadImageErrorCode LoadMetadataForAOTAssembly(byte[] dllBytes, HomologousImageMode mode)
        {
            if (dllBytes.Length < 0x40 || dllBytes[0] != 'M' || dllBytes[1] != 'Z')
            {
                return LoadImageErrorCode.BAD_IMAGE_FORMAT;
            }
            int pe = BitConverter.ToInt32(dllBytes, 0x3C);
            if (pe < 0 || pe > dllBytes.Length - 4 || dllBytes[pe] != 'P' || dllBytes[pe + 1] != 'E' || dllBytes[pe + 2] != 0 || dllBytes[pe + 3] != 0)
            {
                return LoadImageErrorCode.BAD_IMAGE_FORMAT;
            }
            return LoadImageErrorCode.OK;
        }
    }
}
