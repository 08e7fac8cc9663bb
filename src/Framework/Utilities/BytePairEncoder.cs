/*
 * Compresses a stream block by block with byte pair encoding and expands it back. Compress has
 * ReadBlock fill the buffer and the pair counts. It then repeatedly picks the most counted pair
 * and a free code for it, rewrites the buffer in place through Lookup's hash slots, and passes the
 * block to WriteBlock. Expand parses that layout with local tables only, while Compress reuses the
 * fields on every call.
 */
using System.Collections.Generic;
using System.IO;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Compresses and expands streams with byte pair encoding.
    /// </summary>
    internal interface IBytePairEncoder
    {
        /// <summary>Compresses input, from its current position to its end, into output.</summary>
        void Compress(Stream input, Stream output);

        /// <summary>Expands what Compress wrote, from input's current position, into output.</summary>
        void Expand(Stream input, Stream output);
    }

    /// <summary>
    /// Byte pair encoding: in each block of up to BlockSize bytes the most frequent pair of bytes
    /// is replaced by a byte value the block does not use, again and again. Each block is written
    /// as its pair table (runs of literal codes and of pair codes), a two-byte size, big-endian,
    /// then the packed bytes. The pair hash table is larger than a block, so it never fills.
    /// </summary>
    internal class BytePairEncoder : IBytePairEncoder
    {
        /// <summary>
        /// Blocks hold at most 5000 bytes, so the size fits in two bytes: 5000 is written as 19
        /// then 136.
        /// </summary>
        private const int BlockSize = 5000;
        /// <summary>
        /// A power of two, so masking with HashSize - 1 wraps probe indexes.
        /// </summary>
        private const int HashSize = 8192;
        /// <summary>
        /// A block takes at most 200 distinct byte values, which leaves at least 56 codes for
        /// pairs.
        /// </summary>
        private const int MaxChars = 200;
        private const int Threshold = 3;

        private readonly byte[] _buffer = new byte[BlockSize];
        /// <summary>
        /// A code is a literal while its _leftCode is itself, with _rightCode 1 when the block uses
        /// it and 0 when it is free; a pair code holds its two parts.
        /// </summary>
        private readonly byte[] _leftCode = new byte[256];
        private readonly byte[] _rightCode = new byte[256];
        /// <summary>
        /// A slot with count 0 is empty; counts saturate at 255.
        /// </summary>
        private readonly byte[] _left = new byte[HashSize];
        private readonly byte[] _right = new byte[HashSize];
        private readonly byte[] _count = new byte[HashSize];
        private int _size;

        public void Compress(Stream input, Stream output)
        {
            bool done = false;
            // Each ReadBlock call writes a block, so input that is empty or ends on a block
            // boundary still ends with a block of size 0.
            while (!done)
            {
                done = ReadBlock(input);

                // Codes are scanned down from 255 and each is tried once per block, since code
                // keeps its value between passes.
                int code = 256;
                int leftCh = 0;
                int rightCh = 0;
                for (;;)
                {
                    // The next code the block does not use carries the pair.
                    for (code--; code >= 0; code--)
                    {
                        if (code == _leftCode[code] && 0 == _rightCode[code])
                        {
                            break;
                        }
                    }
                    if (code < 0)
                    {
                        break;
                    }

                    // Starting at 2 makes only pairs counted 3 or more times eligible; the
                    // Threshold check catches the case where none is.
                    int best = 2;
                    for (int index = 0; index < HashSize; index++)
                    {
                        if (_count[index] > best)
                        {
                            best = _count[index];
                            leftCh = _left[index];
                            rightCh = _right[index];
                        }
                    }
                    if (best < Threshold)
                    {
                        break;
                    }

                    // Replace every occurrence of the pair, keeping the counts of the
                    // neighbouring pairs up to date.
                    int oldSize = _size - 1;
                    int w = 0;
                    int r = 0;
                    for (; r < oldSize; r++)
                    {
                        if (_buffer[r] == leftCh && _buffer[r + 1] == rightCh)
                        {
                            if (r > 0)
                            {
                                // The left neighbour comes from the rewritten output, so it may
                                // already be the new code.
                                int index = Lookup(_buffer[w - 1], leftCh);
                                // Counts never drop below 1 here: a zero count would free the slot
                                // and break Lookup's probe chains through it.
                                if (_count[index] > 1) --_count[index];
                                index = Lookup(_buffer[w - 1], code);
                                if (_count[index] < 255) ++_count[index];
                            }
                            if (r < oldSize - 1)
                            {
                                int index = Lookup(rightCh, _buffer[r + 2]);
                                if (_count[index] > 1) --_count[index];
                                index = Lookup(code, _buffer[r + 2]);
                                if (_count[index] < 255) ++_count[index];
                            }
                            _buffer[w++] = (byte)code;
                            r++;
                            _size--;
                        }
                        else
                        {
                            _buffer[w++] = _buffer[r];
                        }
                    }
                    // r stops at oldSize only when the last byte was not taken by a pair: with
                    // pair AB, ABABC ends at 4 and copies C, while ABAB ends at 4, past oldSize 3.
                    if (r == oldSize)
                    {
                        _buffer[w] = _buffer[r];
                    }

                    _leftCode[code] = (byte)leftCh;
                    _rightCode[code] = (byte)rightCh;

                    // Set to 1, below the threshold, and not to 0, so the slot stays occupied for
                    // other pairs' probes.
                    _count[Lookup(leftCh, rightCh)] = 1;
                }

                WriteBlock(output);
            }
        }

        public void Expand(Stream input, Stream output)
        {
            byte[] left = new byte[256];
            byte[] right = new byte[256];
            Stack<byte> stack = new Stack<byte>();

            int count;
            // End of stream is expected only at a block's first byte.
            while ((count = input.ReadByte()) != -1)
            {
                for (int i = 0; i < 256; i++)
                {
                    left[i] = (byte)i;
                }

                // Pair table: a count above 127 skips that many literal codes less 127, any
                // other count is followed by count + 1 entries.
                for (int c = 0; ;)
                {
                    // A skip byte is followed by one entry unless it reaches code 256: byte 254
                    // skips codes 0 to 126, then reads the entry for code 127.
                    if (count > 127)
                    {
                        c += count - 127;
                        count = 0;
                    }
                    if (c == 256)
                    {
                        break;
                    }
                    for (int i = 0; i <= count; i++, c++)
                    {
                        left[c] = ReadByte(input);
                        if (c != left[c])
                        {
                            right[c] = ReadByte(input);
                        }
                    }
                    if (c == 256)
                    {
                        break;
                    }
                    count = ReadByte(input);
                }

                int size = 256 * ReadByte(input);
                size += ReadByte(input);

                // Pairs expand through the stack, with the left part pushed last so it comes out
                // first; nested codes expand again, and a new byte is read only once the stack is
                // empty.
                for (;;)
                {
                    int c;
                    if (stack.Count > 0)
                    {
                        c = stack.Pop();
                    }
                    else
                    {
                        if (0 == size--)
                        {
                            break;
                        }
                        c = ReadByte(input);
                    }

                    if (c == left[c])
                    {
                        output.WriteByte((byte)c);
                    }
                    else
                    {
                        stack.Push(right[c]);
                        stack.Push(left[c]);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when the stream ends inside a block, so a cut block raises an error instead of
        /// expanding short.
        /// </summary>
        private static byte ReadByte(Stream input)
        {
            int value = input.ReadByte();
            if (-1 == value)
            {
                throw new EndOfStreamException("Byte pair encoded data ends early.");
            }
            return (byte)value;
        }

        /// <summary>
        /// The hash slot of a pair; an empty slot is claimed for it.
        /// </summary>
        private int Lookup(int left, int right)
        {
            // Example: pair 0x41, 0x42 hashes to 0x840 xor 0x41, which is slot 2049; a taken slot
            // moves the probe one step, wrapping from 8191 to 0.
            int index = (left ^ (right << 5)) & (HashSize - 1);
            // An absent pair still gets the slot, which stays empty until the caller raises its
            // count.
            while ((_left[index] != left || _right[index] != right) && _count[index] != 0)
            {
                index = (index + 1) & (HashSize - 1);
            }
            _left[index] = (byte)left;
            _right[index] = (byte)right;
            return index;
        }

        /// <summary>
        /// Reads the next block, counting its pairs and marking the codes it uses; true when the
        /// input has ended.
        /// </summary>
        private bool ReadBlock(Stream input)
        {
            for (int c = 0; c < 256; c++)
            {
                _leftCode[c] = (byte)c;
                _rightCode[c] = 0;
            }
            for (int i = 0; i < HashSize; i++)
            {
                _count[i] = 0;
            }

            _size = 0;
            int used = 0;
            int ch = 0;
            // Stopping on size or MaxChars leaves ch at the last byte read, so only the end of
            // input returns true.
            while (_size < BlockSize && used < MaxChars && (ch = input.ReadByte()) != -1)
            {
                if (_size > 0)
                {
                    int index = Lookup(_buffer[_size - 1], ch);
                    if (_count[index] < 255) ++_count[index];
                }
                _buffer[_size++] = (byte)ch;

                if (0 == _rightCode[ch])
                {
                    _rightCode[ch] = 1;
                    used++;
                }
            }
            return ch == -1;
        }

        private void WriteBlock(Stream output)
        {
            int c = 0;
            while (c < 256)
            {
                int len;
                // A run of up to 127 literal codes is written as its length plus 127 (128 to 254),
                // followed by the next pair entry unless the run reached 256.
                if (c == _leftCode[c])
                {
                    len = 1;
                    c++;
                    while (len < 127 && c < 256 && c == _leftCode[c])
                    {
                        len++;
                        c++;
                    }
                    output.WriteByte((byte)(len + 127));
                    len = 0;
                    if (c == 256)
                    {
                        break;
                    }
                }
                else
                {
                    // A run starting at a pair may take in a lone literal when the code after it
                    // is a pair; its count byte is entries minus one, and c moves back to the
                    // run's start.
                    len = 0;
                    c++;
                    while ((len < 127 && c < 256 && c != _leftCode[c])
                        || (len < 125 && c < 254 && c + 1 != _leftCode[c + 1]))
                    {
                        len++;
                        c++;
                    }
                    output.WriteByte((byte)len);
                    c -= len + 1;
                }

                for (int i = 0; i <= len; i++)
                {
                    output.WriteByte(_leftCode[c]);
                    if (c != _leftCode[c])
                    {
                        output.WriteByte(_rightCode[c]);
                    }
                    c++;
                }
            }

            output.WriteByte((byte)(_size / 256));
            output.WriteByte((byte)(_size % 256));
            output.Write(_buffer, 0, _size);
        }
    }
}
