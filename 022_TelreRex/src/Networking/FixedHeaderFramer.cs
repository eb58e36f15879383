namespace TelreRex.Networking;

/// <summary>
/// Splits a byte stream into messages made of a header of fixed size and a body whose length the
/// header gives; a body longer than the maximum is refused.
/// </summary>
internal abstract class FixedHeaderFramer : IFramer
{
    private readonly int _headerSize;
    private readonly int _maxBodySize;
    private byte[] _header;
    private byte[] _body;
    private int _filled;

    protected FixedHeaderFramer(int headerSize, int maxBodySize)
    {
        _headerSize = headerSize;
        _maxBodySize = maxBodySize;
        _header = new byte[headerSize];
    }

    /// <summary>
    /// Reads the body length from a complete header; throws when the header is not valid.
    /// </summary>
    protected abstract int GetBodyLengthFromHeader(byte[] header);

    public ArraySegment<byte> GetCurrentBuffer()
    {
        return _body == null
            ? new ArraySegment<byte>(_header, _filled, _headerSize - _filled)
            : new ArraySegment<byte>(_body, _filled, _body.Length - _filled);
    }

    /// <summary>
    /// Takes the bytes just read into the current buffer; returns the number of messages completed.
    /// </summary>
    public int DataReceived(int bytesRead, NewMessageDelegate onNewMessage)
    {
        _filled += bytesRead;
        var messages = 0;
        while (true)
        {
            if (_body == null)
            {
                if (_filled < _headerSize)
                    return messages;
                var length = GetBodyLengthFromHeader(_header);
                if (length < 0 || length > _maxBodySize)
                    throw new NetworkProtocolException($"Body length {length} is out of range");
                _body = new byte[length];
                _filled = 0;
            }

            if (_filled < _body.Length)
                return messages;

            var header = _header;
            var body = _body;
            _header = new byte[_headerSize];
            _body = null;
            _filled = 0;
            messages++;
            onNewMessage(header, body);
        }
    }

    /// <summary>
    /// Reads until one message is complete; returns 0 when the stream ended first.
    /// </summary>
    public int Process(ReadDelegate readFunc, NewMessageDelegate onNewMessage)
    {
        while (true)
        {
            var buffer = GetCurrentBuffer();
            var read = buffer.Count == 0 ? 0 : readFunc(buffer.Array!, buffer.Offset, buffer.Count);
            if (read == 0 && buffer.Count > 0)
                return 0;
            var messages = DataReceived(read, onNewMessage);
            if (messages > 0)
                return messages;
        }
    }

    public async Task<int> ProcessAsync(ReadAsyncDelegate readFunc, NewMessageDelegate onNewMessage, CancellationToken cancellationToken)
    {
        while (true)
        {
            var buffer = GetCurrentBuffer();
            var read = buffer.Count == 0 ? 0 : await readFunc(buffer.Array!, buffer.Offset, buffer.Count, cancellationToken).ConfigureAwait(false);
            if (read == 0 && buffer.Count > 0)
                return 0;
            var messages = DataReceived(read, onNewMessage);
            if (messages > 0)
                return messages;
        }
    }
}
