#!/usr/bin/env bash
# Starts the sample service with the servers and stand-ins it needs, all on 127.0.0.1 (see README), and stops
# the stand-ins when the service ends. Redis (6379) is started when it is not running.
set -euo pipefail
cd "$(dirname "$0")/.."

redis-cli -h 127.0.0.1 ping > /dev/null 2>&1 || redis-server --bind 127.0.0.1 --port 6379 --daemonize yes --save '' --appendonly no
for i in $(seq 1 30); do redis-cli -h 127.0.0.1 ping > /dev/null 2>&1 && break; sleep 0.2; done
# The project's Redis function that RedisExtensions.CyclicIncrementAsync calls.
redis-cli -h 127.0.0.1 -x FUNCTION LOAD REPLACE < src/Databases/Redis/cyclic_increment.lua > /dev/null

stand_ins=(LockManagerServer GrpcStandIn HttpStandIn MongoDbStandIn)
dotnet build examples/SampleService
for stand_in in "${stand_ins[@]}"; do dotnet build "stubs/$stand_in"; done

pids=()
trap 'kill "${pids[@]}" 2> /dev/null || true' EXIT
for stand_in in "${stand_ins[@]}"; do
    dotnet run --no-build --project "stubs/$stand_in" &
    pids+=($!)
done

dotnet run --no-build --project examples/SampleService
