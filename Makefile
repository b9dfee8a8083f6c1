# Builds the program and its stand-ins (stubs/), runs the tests, starts the program.
PNP = stubs/pnpdriver/libpnpdll.so stubs/pnpdriver/libpnpdll64.so
STUBS = $(PNP) stubs/kafka-mock/kafka-mock
EXE = $(shell dotnet msbuild LocalPrinting.csproj -getProperty:TargetPath)
SETTINGS ?= LocalPrinting.json
export LD_LIBRARY_PATH := $(CURDIR)/stubs/pnpdriver

all: $(STUBS)
	dotnet build LocalPrinting.csproj

test: $(STUBS)
	dotnet test tests/LocalPrinting.Tests

run: all
	mono $(EXE) $(SETTINGS)

$(PNP): stubs/pnpdriver/pnpdriver.c
	gcc -Wall -shared -fPIC -o $@ $<

stubs/kafka-mock/kafka-mock: stubs/kafka-mock/kafka-mock.c
	gcc -Wall -o $@ $< -lrdkafka

.PHONY: all test run
