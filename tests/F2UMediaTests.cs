using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class F2UBuildSettingsTests
{
    [Fact]
    public void TheAnimationManagerFollowsTheBuildSettingsFile()
    {
        Engine.Reset();
        F2UBuildSettings settings = F2UBuildSettings.Instance.Reload();
        Assert.Equal("1.0.0", settings.Version);
        Assert.Equal("en", settings.DefaultLanguage);
        Assert.Equal("f2u/prefabs/loading_transition", settings.LoadingTransitionPrefabPath);
        Assert.Equal(F2UConstantsUtils.F2U_RESOURCES_PATH, F2UConstantsUtils.ResourcesPath);

        F2UAnimationManager manager = F2UAnimationManager.Instance;
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
        Assert.Equal(30f, manager.AnimationsFPS);
        Assert.Equal(F2UAnimationManager.UpdateMethod.FixedUpdate, manager.UpdateAnimationsMethod);
    }
}
