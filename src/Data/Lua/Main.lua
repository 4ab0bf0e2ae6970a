-- The game's Lua entry: the global hooks that LuaLoadManager calls.

function MainStart()
    print("MainStart")
end

function MainOnApplicationPause(pauseStatus, seconds)
    print("MainOnApplicationPause", pauseStatus, seconds)
end

function MainOnApplicationQuit()
    print("MainOnApplicationQuit")
end

function MainOnDetroy()
    print("MainOnDetroy")
end
