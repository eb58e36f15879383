/*
 * Intro wizard slide that runs nothing on Start or Stop; its only action is a command that asks
 * the shared SlidesNavigator to move on from this slide.
 */
using Catel.MVVM;
using System;

namespace TelreRex.Configurator.ViewModels
{
    public class IntroSlideViewModel : SlideViewModel
    {
        private readonly OnvifCamerasWizzardViewModel.SlidesNavigator _slidesNavigator;
        public Command NextSlideCommand { get; }


        public IntroSlideViewModel(OnvifCamerasWizzardViewModel.SlidesNavigator slidesNavigator)
        {
            _slidesNavigator = slidesNavigator ?? throw new ArgumentNullException(nameof(slidesNavigator));
            // The navigator is given the slide itself as the starting point.
            NextSlideCommand = new Command(() => _slidesNavigator.NextSlide(this));
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }
    }
}
