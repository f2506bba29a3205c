/*
 * Callbacks shaped as event handlers for a reward video, either granting the reward or reporting a
 * load failure.
 */
using System;

public interface IRewardVideoController
{
    void OnReward(object sender, EventArgs args);
    void OnFailedToLoad(object sender, EventArgs args);
}
