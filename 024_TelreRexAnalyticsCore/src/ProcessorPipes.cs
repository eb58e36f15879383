/*
 * Turns analytics processor output into per-frame FrameResult objects through TPL Dataflow chains.
 * The base class creates an image converter and a visualizer from the component factory, merges
 * one or more processor results into a FrameResult, and attaches lazily built scene and BGR24
 * images to it. SingleProcessorPipe links one processor block to a glue block, while
 * MultipleProcessorsPipe sends each frame to every processor and batches their results before
 * gluing. Every link created, along with the converter and visualizer, is registered in a
 * composite that Dispose releases together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using TelreRex.Analytics.Core.Configuration;
using VideoFrame = TelreRex.Analytics.Core.VideoFrame;

namespace TelreRex.Analytics.Core
{
    internal abstract class ProcessorPipeBase : IPipe<VideoFrame, FrameResult>, IDisposable
    {
        private readonly CompositeDisposable _disposables;
        private readonly IImageConverter _converter;
        private readonly IVisualizer _visualizer;

        protected ProcessorPipeBase(int channelID, Channel channel, IPipelineComponentFactory componentFactory)
        {
            _disposables = new CompositeDisposable();
            
            AnalyticsChannelID = channelID;
            _converter = componentFactory.CreateImageConverter();
            _visualizer = componentFactory.CreateVisualizer();

            // A null channel, analytics section or detector list gives the visualizer an empty
            // settings array.
            var settings = channel?.Analytics?.Detectors?.ToArray() ?? Array.Empty<DetectorSettings>();
            _visualizer.Initialize(settings);
            
            // The composite owns both components, so disposing the pipe disposes them as well.
            _disposables.Add(_converter as IDisposable);
            _disposables.Add(_visualizer as IDisposable);
        }

        public abstract IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(
            IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets);

        public abstract IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(
            IPropagatorBlock<VideoFrame, IReadOnlyList<AnalyticsProcessorResult>> target);

        public int AnalyticsChannelID { get; }

        protected void TrackDispose(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }
        
        protected FrameResult GlueSingleResult(AnalyticsProcessorResult result)
        {
            // The FrameResult takes the source frame of the analyzed frame, and AnalyzeFrames
            // holds that single analyzed frame.
            var glueResult = new FrameResult(result.VideoFrame.SourceFrame, result.WasProcessed, result.Objects, result.Events)
            {
                AnalyzeFrames = new[] {result.VideoFrame},
                ChannelID = AnalyticsChannelID
            };
            FillPictures(glueResult);
            return glueResult;
        }

        protected FrameResult GlueResults(IReadOnlyList<AnalyticsProcessorResult> results)
        {
            // A single result takes the simpler path, with no list copying.
            if (results.Count == 1)
            {
                return GlueSingleResult(results[0]);
            }

            // The merged result counts as processed if any processor processed the frame; events,
            // objects and frames are concatenated in result order.
            var wasProcessed = false;
            var events = new List<AnalyticsEvent>();
            var objects = new List<AnalyticsObject>();
            var frames = new List<AnalyzeFrame>();

            foreach (var result in results)
            {
                if (result.WasProcessed) wasProcessed = true;
                
                events.AddRange(result.Events);
                objects.AddRange(result.Objects);
                frames.Add(result.VideoFrame);
            }

            // The source frame is taken from the first result, so an empty list throws here.
            var glueResult = new FrameResult(results[0].VideoFrame.SourceFrame, wasProcessed, objects, events)
            {
                AnalyzeFrames = frames,
                ChannelID = AnalyticsChannelID
            };
            FillPictures(glueResult);
            return glueResult;
        }

        protected void FillPictures(FrameResult result)
        {
            var sourceImage = result.VideoFrame.Raster;
            var images = result.Images;

            // Both images are built only on first access; the lambdas capture the finished result,
            // so visualization sees its final objects and events.
            images.SceneLazy = new Lazy<SceneImage>(() => CreateSceneImage(sourceImage, result));
            images.OriginalQualityBgr24Lazy = new Lazy<RasterImage>(() => CreateBgr24Image(sourceImage));
            images.FillCache(result.Events);
        }

        [Conditional("DEBUG")]
        private static void DebugCheck(IReadOnlyCollection<AnalyticsProcessorResult> results)
        {
            _ = results.Select(r => r.VideoFrame.SourceFrame.ID).Distinct();
        }
        
        private static Size GetSceneSize(RasterImage sourceFrame)
        {
            return ImageHelper.CalculateImageSize(640, 640, sourceFrame.Width, sourceFrame.Height);
        }

        protected RasterImage CreateBgr24Image(RasterImage srcImage)
        {
            // A raster already in BGR24 is returned as the same instance; a null from the
            // converter also falls back to the source, which may then not be BGR24.
            if (srcImage.RasterType == RasterType.BGR24)
                return srcImage;

            return _converter.Convert(srcImage, srcImage.Width, srcImage.Height, RasterType.BGR24) ?? srcImage;
        }

        protected SceneImage CreateSceneImage(RasterImage srcImage, FrameResult frameResult)
        {
            var sceneSize = GetSceneSize(srcImage);
            // When the converter returns null, resized is the source raster itself, and the
            // visualizer draws directly on the frame's raster.
            var resized = _converter.Convert(srcImage, sceneSize.Width, sceneSize.Height, RasterType.BGR24) ?? srcImage;
            _visualizer.Visualize(resized, frameResult);

            var scene = new SceneImage(resized);

            scene.DebugPictureLazy = new Lazy<RasterImage>(
                () =>
                {
                    // Drawing debug output on a clone keeps it off the scene image, and the clone
                    // is made only when DebugPictureLazy is read.
                    var debugPicture = resized.Clone();
                    _visualizer.DebugVisualize(debugPicture, frameResult);
                    return debugPicture;
                });

            return scene;
        }

        /// <summary>
        /// Releases the dataflow links and the converter and visualizer together.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }

    internal class SingleProcessorPipe : ProcessorPipeBase
    {
        private TransformBlock<AnalyticsProcessorResult, FrameResult> _singleGlueBlock;
        private TransformBlock<IReadOnlyList<AnalyticsProcessorResult>, FrameResult> _multiGlueBlock;
        
        public SingleProcessorPipe(int channelID, Channel channel, IPipelineComponentFactory componentFactory)
            : base(channelID, channel, componentFactory)
        {
        }

        /// <summary>
        /// Only targets[0] is linked to the glue block; other entries in the list are not wired.
        /// </summary>
        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets)
        {
            // With capacity 1 the processor block can hand over only one result at a time, so a
            // slow glue step holds back the processor; SingleProducerConstrained fits the one
            // linked source.
            _singleGlueBlock = new TransformBlock<AnalyticsProcessorResult, FrameResult>(
                r => GlueSingleResult(r),
                new ExecutionDataflowBlockOptions
                {
                    BoundedCapacity = 1,
                    SingleProducerConstrained = true
                });

            // Completion flows from the processor to the glue block, so completing the returned
            // block's input completes its output.
            TrackDispose(targets[0].LinkTo(_singleGlueBlock, new DataflowLinkOptions
            {
                PropagateCompletion = true
            }));

            // The returned block takes frames into the processor and gives FrameResults from the
            // glue block, with the glue block's completion as its own.
            return DataflowBlock.Encapsulate(targets[0], _singleGlueBlock);
        }

        /// <summary>
        /// Here the single target already yields the full result list for each frame, which is
        /// glued directly.
        /// </summary>
        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(IPropagatorBlock<VideoFrame, IReadOnlyList<AnalyticsProcessorResult>> target)
        {
            _multiGlueBlock = new TransformBlock<IReadOnlyList<AnalyticsProcessorResult>, FrameResult>(
                r => GlueResults(r),
                new ExecutionDataflowBlockOptions
                {
                    BoundedCapacity = 1,
                    SingleProducerConstrained = true
                });

            TrackDispose(target.LinkTo(_multiGlueBlock, new DataflowLinkOptions
            {
                PropagateCompletion = true
            }));
            
            return DataflowBlock.Encapsulate(target, _multiGlueBlock);
        }
    }
    
    internal class MultipleProcessorsPipe : ProcessorPipeBase
    {
        private ITargetBlock<VideoFrame> _broadcastBlock;
        private BatchBlock<AnalyticsProcessorResult> _batchBlock;
        private TransformBlock<AnalyticsProcessorResult[], FrameResult> _glueBlock;
        
        public MultipleProcessorsPipe(int channelID, Channel channel, IPipelineComponentFactory componentFactory)
            : base(channelID, channel, componentFactory)
        {
        }

        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(IReadOnlyList<IPropagatorBlock<VideoFrame, AnalyticsProcessorResult>> targets)
        {
            // Frames entering the pipe go to the block built over all targets by
            // Dataflow.CreateGuaranteedBroadcastBlock.
            _broadcastBlock = Dataflow.CreateGuaranteedBroadcastBlock(targets);

            // Each batch holds targets.Count results, so with 3 processors three results become
            // one FrameResult; non-greedy mode takes postponed results only when a whole batch can
            // be formed.
            _batchBlock = new BatchBlock<AnalyticsProcessorResult>(targets.Count, 
                new GroupingDataflowBlockOptions
                {
                    BoundedCapacity = targets.Count,
                    Greedy = false
                });

            _glueBlock = new TransformBlock<AnalyticsProcessorResult[], FrameResult>(
                r => GlueResults(r),
                new ExecutionDataflowBlockOptions
                {
                    BoundedCapacity = 1,
                    SingleProducerConstrained = true
                });

            // The batch completes only after all processors have completed.
            foreach (IPropagatorBlock<VideoFrame, AnalyticsProcessorResult> target in targets)
            {
                // Completion is not propagated per link, because the first processor to finish
                // would otherwise complete the batch while others still send results.
                TrackDispose(target.LinkTo(_batchBlock, 
                    new DataflowLinkOptions
                    {
                        PropagateCompletion = false
                    }));
            }
            // The local copy makes the continuation complete this batch block even if the field is
            // later replaced.
            var batchBlock = _batchBlock;
            // The batch faults if any processor faulted and completes only after all have
            // finished, and completion then flows on to the glue block.
            Task.WhenAll(targets.Select(t => t.Completion)).ContinueWith(t =>
            {
                if (t.IsFaulted) ((IDataflowBlock)batchBlock).Fault(t.Exception);
                else batchBlock.Complete();
            });
            
            TrackDispose(_batchBlock.LinkTo(_glueBlock, 
                new DataflowLinkOptions
                {
                    PropagateCompletion = true
                }));

            return DataflowBlock.Encapsulate(_broadcastBlock, _glueBlock);
        }

        public override IPropagatorBlock<VideoFrame, FrameResult> CreateDataflow(IPropagatorBlock<VideoFrame, IReadOnlyList<AnalyticsProcessorResult>> target)
        {
            // This pipe cannot be built from a single list-producing target.
            throw new NotSupportedException();
        }
    }
}
