/*
 * Loads a point file whose text header gives the point count and whose body holds fixed-size
 * binary records, and keeps a thinned copy in blocks of dictionaries keyed by position. The load
 * first scans the text lines for the count, then reopens the file as binary and skips to the
 * header end. It reads records chunk by chunk, keeping every n-th point and dropping points with
 * out-of-range coordinates, repacks the blocks when any point was dropped, and sets Count to the
 * kept total. GetPoint then maps a flat index onto a block and key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class PointCloud
{
    private int _dataPointCount;

    /// <summary>
    /// Target number of points to keep for display. It sets the sampling stride, and a value of
    /// zero makes the stride division throw.
    /// </summary>
    private readonly int _maxOneChartRenderingAxisPointsCount;
    private const  int _maxOneAxisPointsCount = 10000000;
    /// <summary>
    /// A point is dropped when the absolute value of any of its coordinates exceeds this bound.
    /// </summary>
    private static float _maxValueWithQualityFilter = 1000000000;
    private Dictionary<int, Point2>[] _axisPoints;

    public int Count
    {
        get => _dataPointCount;
        private set => _dataPointCount = value;
    }

    public int BlockSize
    {
        get => _maxOneChartRenderingAxisPointsCount;
    }

    /// <summary>
    /// Maximum number of points in one block.
    /// </summary>
    public static int MaxBlockSize
    {
        get => _maxOneAxisPointsCount;
    }

    /// <summary>
    /// load data directly.
    /// </summary>
    /// <param name="path"></param>
    public PointCloud(string path, int maxOneChartRenderingAxisPointsCount )
    {
        _maxOneChartRenderingAxisPointsCount = maxOneChartRenderingAxisPointsCount;
        try
        {
            if (!LoadLaserTxt(path))
            {
                throw new Exception( "Failed to load FPK file." );
            }
        }
        catch ( Exception e )
        {
            throw new Exception(e.Message);
        }
    }

    private bool LoadLaserTxt(string path)
    {
        long startPoint = 0;

        using ( StreamReader sr = File.OpenText( path ) )
        {
            while ( !sr.EndOfStream )
            {
                string line = sr.ReadLine();

                // find the count of data points
                if ( line != null && line.Contains( "[datacount]" ) )
                {
                    string[] lineString = line.Split( ' ' );
                    if ( lineString.Length < 2 )
                    {
                        return false;
                    }

                    Count = Int32.Parse( (lineString[1]) );

                    // StreamReader reads ahead in buffers, so this base stream position is at or
                    // past the end of the count line. It serves only as an upper bound for the
                    // byte scan below.
                    startPoint = sr.BaseStream.Position;

                    break;
                }
            }
        }

        // When there is no count line, Count stays at zero and the load fails here.
        if ( Count == 0 )
        {
            return false;
        }

        // Worked example: with 25,000,000 points and a block size of 1,000,000 the stride is 26
        // and one chunk may hold 260,000,000 points. That gives one chunk in which every 26th
        // record is kept, 961,539 points. With 500 points and the same block size the stride is 1
        // and every point is kept.
        int increasingChunkSizeMaxValue = Count / _maxOneChartRenderingAxisPointsCount + 1;

        long oneChunkPointsMaxCount = Count > _maxOneChartRenderingAxisPointsCount
                                         ? (long)increasingChunkSizeMaxValue * _maxOneAxisPointsCount
                                         : _maxOneAxisPointsCount;

        int maxChunkCount = (int)( Count / oneChunkPointsMaxCount + ( Count % oneChunkPointsMaxCount == 0 ? 0 : 1 ) );

        _axisPoints = new Dictionary<int, Point2>[maxChunkCount];

        bool bIsQualityProblemExis = false;

        int axisPointsCount = 0;

        using ( BinaryReader reader = new BinaryReader( File.Open( path, FileMode.Open, FileAccess.Read, FileShare.Read ) ) )
        {
            // force go to header end
            // header end "ry" 0xD 0xA
            byte previousTag = 0;
            // If the marker is never seen, the scan stops after startPoint bytes and records are
            // read from there.
            for ( int i = 0; i < startPoint; i ++ )
            {
                byte tag = reader.ReadByte();
                if ( tag == 0x79 && previousTag == 0x72 )
                {
                    reader.ReadByte();
                    reader.ReadByte();
                    break;
                }

                previousTag = tag;
            }

            // loop - chunk count
            for ( int i = 0; i < maxChunkCount; i ++ )
            {
                // one chunk
                Dictionary<int, Point2> axisPoints = new Dictionary<int, Point2>();

                // last chunk case - it holds the remaining points only
                int chunkPointCount = i == maxChunkCount - 1 ? (int)( Count % oneChunkPointsMaxCount ) : (int)oneChunkPointsMaxCount;

                int chunkPointIndex = 0;

                // loop - point count in chunk
                for ( int j = 0; j < chunkPointCount; j ++ )
                {
                    // Each record is 16 bytes: three floats, one intensity byte and three further
                    // bytes.
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    float z = reader.ReadSingle();

                    // value filter
                    if ( Math.Abs( x ) > _maxValueWithQualityFilter ||
                         Math.Abs( y ) > _maxValueWithQualityFilter ||
                         Math.Abs( z ) > _maxValueWithQualityFilter )
                    {
                        bIsQualityProblemExis = true;

                        // skip intensity and the 3 filter bytes of the point
                        reader.ReadBytes( 4 );
                        continue;
                    }

                    byte intensity = reader.ReadByte();

                    // filter 3 byte for lite-x line-scan fpk
                    reader.ReadByte();
                    reader.ReadByte();
                    reader.ReadByte();
                    
                    // j counts every record in the chunk, dropped ones included, so sampling
                    // follows position in the file. Kept points get consecutive keys from
                    // chunkPointIndex.
                    if ( j % increasingChunkSizeMaxValue == 0 ) 
                    {
                        axisPoints[chunkPointIndex ++] = new Point2
                        {
                            X = x,
                            Y = y,
                            Z = z,
                            Intensity = intensity
                        };

                        axisPointsCount ++;
                    }
                }

                _axisPoints[i] = axisPoints;
            }
        }

        // Chunks may now hold fewer points than their capacity, so all kept points are merged in
        // order into blocks of at most MaxBlockSize.
        if ( bIsQualityProblemExis )
        {
            // points were left out, pack the remaining ones into blocks again
            int packedChunkSizeMaxValue = axisPointsCount / _maxOneChartRenderingAxisPointsCount + 1;

            int packedChunkPointsMaxCount = axisPointsCount > _maxOneChartRenderingAxisPointsCount
                                                ? packedChunkSizeMaxValue * _maxOneAxisPointsCount
                                                : _maxOneAxisPointsCount;

            int packedChunkCount = axisPointsCount / packedChunkPointsMaxCount + ( axisPointsCount % _maxOneAxisPointsCount == 0 ? 0 : 1 );

            Dictionary<int, Point2>[] packedPoints = new Dictionary<int, Point2>[packedChunkCount];
            Dictionary<int, Point2> currentChunk = new Dictionary<int, Point2>();
            int pointIndex = 0;
            int packedIndex = 0;

            for ( int i = 0; i < maxChunkCount; i ++ )
            {
                foreach ( KeyValuePair<int, Point2> keyValuePair in _axisPoints[i] )
                {
                    if ( currentChunk.Count >= _maxOneAxisPointsCount )
                    {
                        packedPoints[packedIndex ++] = currentChunk;
                        currentChunk = new Dictionary<int, Point2>();
                        pointIndex = 0;
                    }

                    currentChunk.Add( pointIndex ++, keyValuePair.Value );
                }
            }

            _axisPoints = new Dictionary<int, Point2>[packedChunkCount];
            // The last, partly filled block is stored after the loop, because the loop stores a
            // block only when the next point would overflow it.
            packedPoints[packedIndex] = currentChunk;

            for ( int i = 0; i < packedChunkCount; i ++ )
            {
                pointIndex = 0;
                Dictionary<int, Point2> axisPoints = new Dictionary<int, Point2>();

                foreach ( KeyValuePair<int, Point2> keyValuePair in packedPoints[i] )
                {
                    axisPoints[pointIndex ++] = keyValuePair.Value;
                }

                _axisPoints[i] = axisPoints;
            }
        }

        // Count becomes the number of points kept after sampling and filtering rather than the
        // header value, so GetPoint checks against the stored points.
        Count = _axisPoints.Sum( axisPoints => axisPoints.Count );

        return true;
    }

    public Point2 GetPoint( int index )
    {
        if ( index >= Count )
        {
            throw new Exception( "Point index is out of range." );
        }

        // For index 12,345,678 this reads block 1, key 2,345,678.
        return _axisPoints[index / MaxBlockSize][index % MaxBlockSize];
    }

    public struct Point2
    {
        public float X;
        public float Y;
        public float Z;
        public float Intensity;
    }
}
