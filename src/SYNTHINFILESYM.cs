/*
 * An input file that also carries checksum bytes, a checksum ID GUID and an error location for the
 * checksum.
 */
using System;
using System.Collections.Generic;

namespace Pelnorex
{
    class SYNTHINFILESYM : INFILESYM
    {
        private List<byte> checksumData = new List<byte>();
        internal List<byte> ChecksumData { get { return checksumData; } }

        internal int ChecksumDataCount { get { return checksumData.Count; } }

        internal ERRLOC ErrlocChecksum;
        internal Guid GuidChecksumID;
    }
}
