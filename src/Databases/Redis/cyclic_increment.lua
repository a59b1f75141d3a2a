#!lua name=cyclic_increment
-- The Redis 7 function that RedisExtensions.CyclicIncrementAsync calls: FCALL cyclic_increment 1 <hash> <field>
-- <delta> <start> <end>. Adds delta to the field (a missing field counts as 0), wraps the sum into [start, end]
-- (both inclusive) modulo the range's length, stores it in the field and returns it.
-- examples/start.sh and .ci/run load it with FUNCTION LOAD REPLACE.
redis.register_function('cyclic_increment', function(keys, args)
    local field = args[1]
    local delta = tonumber(args[2])
    local startValue = tonumber(args[3])
    local endValue = tonumber(args[4])
    local sum = tonumber(redis.call('HGET', keys[1], field) or 0) + delta
    local value = startValue + (sum - startValue) % (endValue - startValue + 1)
    redis.call('HSET', keys[1], field, value)
    return value
end)
